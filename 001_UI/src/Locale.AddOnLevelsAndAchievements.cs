/*
 * Gives the rest of the program read-only, named access to localized text: level names, per-story
 * description lines, achievement names and descriptions, the Loco entries, and the DLC3 and DLC4
 * level, chapter and title strings. Every property is a static getter that indexes Translation
 * first by Current and then by a string key that matches the property's own name, and returns that
 * entry. Nothing is cached, so each read repeats both lookups and a change of Current shows up on
 * the very next read with no refresh call. Nothing in these getters sets up Translation or
 * Current, so both must already hold usable values before the first property is read.
 */
using System.Collections.Generic;

public static partial class Locale
{
    // Exposed translations
    public static string ugc2_name_17
    {
        // Each read does two lookups: Translation[Current] picks the table for the active
        // language, and the literal key then picks the entry inside it. The entry is returned as
        // is. Every getter below works the same way and differs only in the key, which is spelled
        // exactly like the property name. When adding or renaming a property, change the key
        // string with it, because renaming the property alone keeps reading the old key. No check
        // or catch wraps the lookups, so whatever the indexers do with an unknown language or key
        // reaches the caller unchanged.
        get { return Translation[Current]["ugc2_name_17"]; }
    }
    /// <summary>
    /// The ugc2 name keys in this run go up by one from 17 to 50 with no gaps, giving 50 − 17 + 1 =
    /// 34 properties. The property for number n is ugc2_name_n, so any code that builds the name
    /// from a number must keep n between 17 and 50 to match a property declared in this run.
    /// </summary>
    public static string ugc2_name_18
    {
        get { return Translation[Current]["ugc2_name_18"]; }
    }
    public static string ugc2_name_19
    {
        get { return Translation[Current]["ugc2_name_19"]; }
    }
    public static string ugc2_name_20
    {
        get { return Translation[Current]["ugc2_name_20"]; }
    }
    public static string ugc2_name_21
    {
        get { return Translation[Current]["ugc2_name_21"]; }
    }
    public static string ugc2_name_22
    {
        get { return Translation[Current]["ugc2_name_22"]; }
    }
    public static string ugc2_name_23
    {
        get { return Translation[Current]["ugc2_name_23"]; }
    }
    public static string ugc2_name_24
    {
        get { return Translation[Current]["ugc2_name_24"]; }
    }
    public static string ugc2_name_25
    {
        get { return Translation[Current]["ugc2_name_25"]; }
    }
    public static string ugc2_name_26
    {
        get { return Translation[Current]["ugc2_name_26"]; }
    }
    public static string ugc2_name_27
    {
        get { return Translation[Current]["ugc2_name_27"]; }
    }
    public static string ugc2_name_28
    {
        get { return Translation[Current]["ugc2_name_28"]; }
    }
    public static string ugc2_name_29
    {
        get { return Translation[Current]["ugc2_name_29"]; }
    }
    public static string ugc2_name_30
    {
        get { return Translation[Current]["ugc2_name_30"]; }
    }
    public static string ugc2_name_31
    {
        get { return Translation[Current]["ugc2_name_31"]; }
    }
    public static string ugc2_name_32
    {
        get { return Translation[Current]["ugc2_name_32"]; }
    }
    public static string ugc2_name_33
    {
        get { return Translation[Current]["ugc2_name_33"]; }
    }
    public static string ugc2_name_34
    {
        get { return Translation[Current]["ugc2_name_34"]; }
    }
    public static string ugc2_name_35
    {
        get { return Translation[Current]["ugc2_name_35"]; }
    }
    public static string ugc2_name_36
    {
        get { return Translation[Current]["ugc2_name_36"]; }
    }
    public static string ugc2_name_37
    {
        get { return Translation[Current]["ugc2_name_37"]; }
    }
    public static string ugc2_name_38
    {
        get { return Translation[Current]["ugc2_name_38"]; }
    }
    public static string ugc2_name_39
    {
        get { return Translation[Current]["ugc2_name_39"]; }
    }
    public static string ugc2_name_40
    {
        get { return Translation[Current]["ugc2_name_40"]; }
    }
    public static string ugc2_name_41
    {
        get { return Translation[Current]["ugc2_name_41"]; }
    }
    public static string ugc2_name_42
    {
        get { return Translation[Current]["ugc2_name_42"]; }
    }
    public static string ugc2_name_43
    {
        get { return Translation[Current]["ugc2_name_43"]; }
    }
    public static string ugc2_name_44
    {
        get { return Translation[Current]["ugc2_name_44"]; }
    }
    public static string ugc2_name_45
    {
        get { return Translation[Current]["ugc2_name_45"]; }
    }
    public static string ugc2_name_46
    {
        get { return Translation[Current]["ugc2_name_46"]; }
    }
    public static string ugc2_name_47
    {
        get { return Translation[Current]["ugc2_name_47"]; }
    }
    public static string ugc2_name_48
    {
        get { return Translation[Current]["ugc2_name_48"]; }
    }
    public static string ugc2_name_49
    {
        get { return Translation[Current]["ugc2_name_49"]; }
    }
    public static string ugc2_name_50
    {
        // This is the last ugc2 name key. The block after it switches from a single running number
        // to a story number plus an index inside that story.
        get { return Translation[Current]["ugc2_name_50"]; }
    }

    /* STORY 1 */
    public static string ugc2s1_0_desc
    {
        // Description keys have the form ugc2s{story}_{index}_desc, with the story digit after the
        // s and a zero-based index after the underscore. This block holds indices 0 through 9, ten
        // entries in all, so ugc2s1_7_desc is the eighth description of story 1, not the seventh.
        get { return Translation[Current]["ugc2s1_0_desc"]; }
    }
    public static string ugc2s1_1_desc
	{
		get { return Translation[Current]["ugc2s1_1_desc"]; }
	}
	public static string ugc2s1_2_desc
	{
		get { return Translation[Current]["ugc2s1_2_desc"]; }
	}
	public static string ugc2s1_3_desc
	{
		get { return Translation[Current]["ugc2s1_3_desc"]; }
	}
	public static string ugc2s1_4_desc
	{
		get { return Translation[Current]["ugc2s1_4_desc"]; }
	}
	public static string ugc2s1_5_desc
	{
		get { return Translation[Current]["ugc2s1_5_desc"]; }
	}
	public static string ugc2s1_6_desc
	{
		get { return Translation[Current]["ugc2s1_6_desc"]; }
	}
	public static string ugc2s1_7_desc
	{
		get { return Translation[Current]["ugc2s1_7_desc"]; }
	}
	public static string ugc2s1_8_desc
	{
		get { return Translation[Current]["ugc2s1_8_desc"]; }
	}
	public static string ugc2s1_9_desc
	{
		// Index 9 is the last one in story 1. The index does not go on to 10 here; the next key
		// moves to story 2 instead.
		get { return Translation[Current]["ugc2s1_9_desc"]; }
	}

	/* STORY 2 */
	public static string ugc2s2_0_desc
	{
		// The index starts again at 0 for every story, so the key after ugc2s1_9_desc is
		// ugc2s2_0_desc. A caller walking all descriptions in order needs both numbers: story from
		// 1 to 5 and index from 0 to 9.
		get { return Translation[Current]["ugc2s2_0_desc"]; }
	}
	public static string ugc2s2_1_desc
    {
        get { return Translation[Current]["ugc2s2_1_desc"]; }
    }
    public static string ugc2s2_2_desc
    {
        get { return Translation[Current]["ugc2s2_2_desc"]; }
    }
    public static string ugc2s2_3_desc
    {
        get { return Translation[Current]["ugc2s2_3_desc"]; }
    }
    public static string ugc2s2_4_desc
    {
        get { return Translation[Current]["ugc2s2_4_desc"]; }
    }
    public static string ugc2s2_5_desc
    {
        get { return Translation[Current]["ugc2s2_5_desc"]; }
    }
    public static string ugc2s2_6_desc
    {
        get { return Translation[Current]["ugc2s2_6_desc"]; }
    }
    public static string ugc2s2_7_desc
    {
        get { return Translation[Current]["ugc2s2_7_desc"]; }
    }
    public static string ugc2s2_8_desc
    {
        get { return Translation[Current]["ugc2s2_8_desc"]; }
    }
    public static string ugc2s2_9_desc
    {
        get { return Translation[Current]["ugc2s2_9_desc"]; }
    }

    /* STORY 3 */
    public static string ugc2s3_0_desc
    {
        // Same ten-entry layout as the two stories above. Counting through the listing in order,
        // the position of a key is (story − 1) × 10 + index, so ugc2s3_4_desc is at (3 − 1) × 10 +
        // 4 = 24, counting from 0.
        get { return Translation[Current]["ugc2s3_0_desc"]; }
    }
    public static string ugc2s3_1_desc
    {
        get { return Translation[Current]["ugc2s3_1_desc"]; }
    }
    public static string ugc2s3_2_desc
    {
        get { return Translation[Current]["ugc2s3_2_desc"]; }
    }
    public static string ugc2s3_3_desc
    {
        get { return Translation[Current]["ugc2s3_3_desc"]; }
    }
    public static string ugc2s3_4_desc
    {
        get { return Translation[Current]["ugc2s3_4_desc"]; }
    }
    public static string ugc2s3_5_desc
    {
        get { return Translation[Current]["ugc2s3_5_desc"]; }
    }
    public static string ugc2s3_6_desc
    {
        get { return Translation[Current]["ugc2s3_6_desc"]; }
    }
    public static string ugc2s3_7_desc
    {
        get { return Translation[Current]["ugc2s3_7_desc"]; }
    }
    public static string ugc2s3_8_desc
    {
        get { return Translation[Current]["ugc2s3_8_desc"]; }
    }
    public static string ugc2s3_9_desc
    {
        get { return Translation[Current]["ugc2s3_9_desc"]; }
    }

    /* STORY 4 */
    public static string ugc2s4_0_desc
    {
        // Story 4 again has indices 0 to 9. By the same formula, ugc2s4_0_desc sits at position (4
        // − 1) × 10 + 0 = 30 among the ugc2 descriptions.
        get { return Translation[Current]["ugc2s4_0_desc"]; }
    }
    public static string ugc2s4_1_desc
    {
        get { return Translation[Current]["ugc2s4_1_desc"]; }
    }
    public static string ugc2s4_2_desc
    {
        get { return Translation[Current]["ugc2s4_2_desc"]; }
    }
    public static string ugc2s4_3_desc
    {
        get { return Translation[Current]["ugc2s4_3_desc"]; }
    }
    public static string ugc2s4_4_desc
    {
        get { return Translation[Current]["ugc2s4_4_desc"]; }
    }
    public static string ugc2s4_5_desc
    {
        get { return Translation[Current]["ugc2s4_5_desc"]; }
    }
    public static string ugc2s4_6_desc
    {
        get { return Translation[Current]["ugc2s4_6_desc"]; }
    }
    public static string ugc2s4_7_desc
    {
        get { return Translation[Current]["ugc2s4_7_desc"]; }
    }
    public static string ugc2s4_8_desc
    {
        get { return Translation[Current]["ugc2s4_8_desc"]; }
    }
    public static string ugc2s4_9_desc
    {
        get { return Translation[Current]["ugc2s4_9_desc"]; }
    }

    /* STORY 5 */
    public static string ugc2s5_0_desc
    {
        // This is the last ugc2 story block. Its final key, ugc2s5_9_desc, is at (5 − 1) × 10 + 9
        // = 49, which closes the 5 × 10 = 50 description keys with the ugc2s prefix.
        get { return Translation[Current]["ugc2s5_0_desc"]; }
    }
    public static string ugc2s5_1_desc
    {
        get { return Translation[Current]["ugc2s5_1_desc"]; }
    }
    public static string ugc2s5_2_desc
    {
        get { return Translation[Current]["ugc2s5_2_desc"]; }
    }
    public static string ugc2s5_3_desc
    {
        get { return Translation[Current]["ugc2s5_3_desc"]; }
    }
    public static string ugc2s5_4_desc
    {
        get { return Translation[Current]["ugc2s5_4_desc"]; }
    }
    public static string ugc2s5_5_desc
    {
        get { return Translation[Current]["ugc2s5_5_desc"]; }
    }
    public static string ugc2s5_6_desc
    {
        get { return Translation[Current]["ugc2s5_6_desc"]; }
    }
    public static string ugc2s5_7_desc
    {
        get { return Translation[Current]["ugc2s5_7_desc"]; }
    }
    public static string ugc2s5_8_desc
    {
        get { return Translation[Current]["ugc2s5_8_desc"]; }
    }
    public static string ugc2s5_9_desc
    {
        get { return Translation[Current]["ugc2s5_9_desc"]; }
    }


    /// <summary>
    /// ugc3 name keys start at 1 rather than 17 and run without gaps to ugc3_name_58. The blank
    /// lines before 23 and 51 only split up the listing and do not change the numbering.
    /// </summary>
    public static string ugc3_name_1
    {
        get { return Translation[Current]["ugc3_name_1"]; }
    }
    public static string ugc3_name_2
    {
        get { return Translation[Current]["ugc3_name_2"]; }
    }
    public static string ugc3_name_3
    {
        get { return Translation[Current]["ugc3_name_3"]; }
    }
    public static string ugc3_name_4
    {
        get { return Translation[Current]["ugc3_name_4"]; }
    }
    public static string ugc3_name_5
    {
        get { return Translation[Current]["ugc3_name_5"]; }
    }
    public static string ugc3_name_6
    {
        get { return Translation[Current]["ugc3_name_6"]; }
    }
    public static string ugc3_name_7
    {
        get { return Translation[Current]["ugc3_name_7"]; }
    }
    public static string ugc3_name_8
    {
        get { return Translation[Current]["ugc3_name_8"]; }
    }
    public static string ugc3_name_9
    {
        get { return Translation[Current]["ugc3_name_9"]; }
    }
    public static string ugc3_name_10
    {
        get { return Translation[Current]["ugc3_name_10"]; }
    }
    public static string ugc3_name_11
    {
        get { return Translation[Current]["ugc3_name_11"]; }
    }
    public static string ugc3_name_12
    {
        get { return Translation[Current]["ugc3_name_12"]; }
    }
    public static string ugc3_name_13
    {
        get { return Translation[Current]["ugc3_name_13"]; }
    }
    public static string ugc3_name_14
    {
        get { return Translation[Current]["ugc3_name_14"]; }
    }
    public static string ugc3_name_15
    {
        get { return Translation[Current]["ugc3_name_15"]; }
    }
    public static string ugc3_name_16
    {
        get { return Translation[Current]["ugc3_name_16"]; }
    }
    public static string ugc3_name_17
    {
        get { return Translation[Current]["ugc3_name_17"]; }
    }
    public static string ugc3_name_18
    {
        get { return Translation[Current]["ugc3_name_18"]; }
    }
    public static string ugc3_name_19
    {
        get { return Translation[Current]["ugc3_name_19"]; }
    }
    public static string ugc3_name_20
    {
        get { return Translation[Current]["ugc3_name_20"]; }
    }
    public static string ugc3_name_21
    {
        get { return Translation[Current]["ugc3_name_21"]; }
    }
    public static string ugc3_name_22
    {
        get { return Translation[Current]["ugc3_name_22"]; }
    }

    /// <summary>
    /// The numbering carries on straight from ugc3_name_22. The blank line above does not restart
    /// it.
    /// </summary>
    public static string ugc3_name_23
    {
        get { return Translation[Current]["ugc3_name_23"]; }
    }
    public static string ugc3_name_24
    {
        get { return Translation[Current]["ugc3_name_24"]; }
    }
    public static string ugc3_name_25
    {
        get { return Translation[Current]["ugc3_name_25"]; }
    }
    public static string ugc3_name_26
    {
        get { return Translation[Current]["ugc3_name_26"]; }
    }
    public static string ugc3_name_27
    {
        get { return Translation[Current]["ugc3_name_27"]; }
    }
    public static string ugc3_name_28
    {
        get { return Translation[Current]["ugc3_name_28"]; }
    }
    public static string ugc3_name_29
    {
        get { return Translation[Current]["ugc3_name_29"]; }
    }
    public static string ugc3_name_30
    {
        get { return Translation[Current]["ugc3_name_30"]; }
    }
    public static string ugc3_name_31
    {
        get { return Translation[Current]["ugc3_name_31"]; }
    }
    public static string ugc3_name_32
    {
        get { return Translation[Current]["ugc3_name_32"]; }
    }
    public static string ugc3_name_33
    {
        get { return Translation[Current]["ugc3_name_33"]; }
    }
    public static string ugc3_name_34
    {
        get { return Translation[Current]["ugc3_name_34"]; }
    }
    public static string ugc3_name_35
    {
        get { return Translation[Current]["ugc3_name_35"]; }
    }
    public static string ugc3_name_36
    {
        get { return Translation[Current]["ugc3_name_36"]; }
    }
    public static string ugc3_name_37
    {
        get { return Translation[Current]["ugc3_name_37"]; }
    }
    public static string ugc3_name_38
    {
        get { return Translation[Current]["ugc3_name_38"]; }
    }
    public static string ugc3_name_39
    {
        get { return Translation[Current]["ugc3_name_39"]; }
    }
    public static string ugc3_name_40
    {
        get { return Translation[Current]["ugc3_name_40"]; }
    }
    public static string ugc3_name_41
    {
        get { return Translation[Current]["ugc3_name_41"]; }
    }
    public static string ugc3_name_42
    {
        get { return Translation[Current]["ugc3_name_42"]; }
    }
    public static string ugc3_name_43
    {
        get { return Translation[Current]["ugc3_name_43"]; }
    }
    public static string ugc3_name_44
    {
        get { return Translation[Current]["ugc3_name_44"]; }
    }
    public static string ugc3_name_45
    {
        get { return Translation[Current]["ugc3_name_45"]; }
    }
    public static string ugc3_name_46
    {
        get { return Translation[Current]["ugc3_name_46"]; }
    }
    public static string ugc3_name_47
    {
        get { return Translation[Current]["ugc3_name_47"]; }
    }
    public static string ugc3_name_48
    {
        get { return Translation[Current]["ugc3_name_48"]; }
    }
    public static string ugc3_name_49
    {
        get { return Translation[Current]["ugc3_name_49"]; }
    }
    public static string ugc3_name_50
    {
        get { return Translation[Current]["ugc3_name_50"]; }
    }

    /// <summary>
    /// This final stretch covers 51 to 58. ugc3_name_58 is the highest name number in the class.
    /// </summary>
    public static string ugc3_name_51
    {
        get { return Translation[Current]["ugc3_name_51"]; }
    }
    public static string ugc3_name_52
    {
        get { return Translation[Current]["ugc3_name_52"]; }
    }
    public static string ugc3_name_53
    {
        get { return Translation[Current]["ugc3_name_53"]; }
    }
    public static string ugc3_name_54
    {
        get { return Translation[Current]["ugc3_name_54"]; }
    }
    public static string ugc3_name_55
    {
        get { return Translation[Current]["ugc3_name_55"]; }
    }
    public static string ugc3_name_56
    {
        get { return Translation[Current]["ugc3_name_56"]; }
    }
    public static string ugc3_name_57
    {
        get { return Translation[Current]["ugc3_name_57"]; }
    }
    public static string ugc3_name_58
    {
        get { return Translation[Current]["ugc3_name_58"]; }
    }

    /* STORY 1 */
    public static string ugc3s1_0_desc
    {
        // ugc3 descriptions use the same story-and-index form as the ugc2 ones:
        // ugc3s{story}_{index}_desc. Stories 1 to 4 each hold indices 0 to 9.
        get { return Translation[Current]["ugc3s1_0_desc"]; }
    }
    public static string ugc3s1_1_desc
    {
        get { return Translation[Current]["ugc3s1_1_desc"]; }
    }
    public static string ugc3s1_2_desc
    {
        get { return Translation[Current]["ugc3s1_2_desc"]; }
    }
    public static string ugc3s1_3_desc
    {
        get { return Translation[Current]["ugc3s1_3_desc"]; }
    }
    public static string ugc3s1_4_desc
    {
        get { return Translation[Current]["ugc3s1_4_desc"]; }
    }
    public static string ugc3s1_5_desc
    {
        get { return Translation[Current]["ugc3s1_5_desc"]; }
    }
    public static string ugc3s1_6_desc
    {
        get { return Translation[Current]["ugc3s1_6_desc"]; }
    }
    public static string ugc3s1_7_desc
    {
        get { return Translation[Current]["ugc3s1_7_desc"]; }
    }
    public static string ugc3s1_8_desc
    {
        get { return Translation[Current]["ugc3s1_8_desc"]; }
    }
    public static string ugc3s1_9_desc
    {
        get { return Translation[Current]["ugc3s1_9_desc"]; }
    }

    /* STORY 2 */
    public static string ugc3s2_0_desc
    {
        // The index restarts at 0 here, just as it does in the ugc2 stories, so ugc3s2_0_desc
        // follows ugc3s1_9_desc.
        get { return Translation[Current]["ugc3s2_0_desc"]; }
    }
    public static string ugc3s2_1_desc
    {
        get { return Translation[Current]["ugc3s2_1_desc"]; }
    }
    public static string ugc3s2_2_desc
    {
        get { return Translation[Current]["ugc3s2_2_desc"]; }
    }
    public static string ugc3s2_3_desc
    {
        get { return Translation[Current]["ugc3s2_3_desc"]; }
    }
    public static string ugc3s2_4_desc
    {
        get { return Translation[Current]["ugc3s2_4_desc"]; }
    }
    public static string ugc3s2_5_desc
    {
        get { return Translation[Current]["ugc3s2_5_desc"]; }
    }
    public static string ugc3s2_6_desc
    {
        get { return Translation[Current]["ugc3s2_6_desc"]; }
    }
    public static string ugc3s2_7_desc
    {
        get { return Translation[Current]["ugc3s2_7_desc"]; }
    }
    public static string ugc3s2_8_desc
    {
        get { return Translation[Current]["ugc3s2_8_desc"]; }
    }
    public static string ugc3s2_9_desc
    {
        get { return Translation[Current]["ugc3s2_9_desc"]; }
    }

    /* STORY 3 */
    public static string ugc3s3_0_desc
    {
        // Story 3 keeps the ten-entry layout. ugc3s3_5_desc is therefore at (3 − 1) × 10 + 5 = 25
        // when all ugc3 descriptions are counted in listing order from 0.
        get { return Translation[Current]["ugc3s3_0_desc"]; }
    }
    public static string ugc3s3_1_desc
    {
        get { return Translation[Current]["ugc3s3_1_desc"]; }
    }
    public static string ugc3s3_2_desc
    {
        get { return Translation[Current]["ugc3s3_2_desc"]; }
    }
    public static string ugc3s3_3_desc
    {
        get { return Translation[Current]["ugc3s3_3_desc"]; }
    }
    public static string ugc3s3_4_desc
    {
        get { return Translation[Current]["ugc3s3_4_desc"]; }
    }
    public static string ugc3s3_5_desc
    {
        get { return Translation[Current]["ugc3s3_5_desc"]; }
    }
    public static string ugc3s3_6_desc
    {
        get { return Translation[Current]["ugc3s3_6_desc"]; }
    }
    public static string ugc3s3_7_desc
    {
        get { return Translation[Current]["ugc3s3_7_desc"]; }
    }
    public static string ugc3s3_8_desc
    {
        get { return Translation[Current]["ugc3s3_8_desc"]; }
    }
    public static string ugc3s3_9_desc
    {
        get { return Translation[Current]["ugc3s3_9_desc"]; }
    }

    /* STORY 4 */
    public static string ugc3s4_0_desc
    {
        // Story 4 is the last ugc3 block with exactly ten entries. Its keys cover positions 30 to
        // 39 in listing order.
        get { return Translation[Current]["ugc3s4_0_desc"]; }
    }
    public static string ugc3s4_1_desc
    {
        get { return Translation[Current]["ugc3s4_1_desc"]; }
    }
    public static string ugc3s4_2_desc
    {
        get { return Translation[Current]["ugc3s4_2_desc"]; }
    }
    public static string ugc3s4_3_desc
    {
        get { return Translation[Current]["ugc3s4_3_desc"]; }
    }
    public static string ugc3s4_4_desc
    {
        get { return Translation[Current]["ugc3s4_4_desc"]; }
    }
    public static string ugc3s4_5_desc
    {
        get { return Translation[Current]["ugc3s4_5_desc"]; }
    }
    public static string ugc3s4_6_desc
    {
        get { return Translation[Current]["ugc3s4_6_desc"]; }
    }
    public static string ugc3s4_7_desc
    {
        get { return Translation[Current]["ugc3s4_7_desc"]; }
    }
    public static string ugc3s4_8_desc
    {
        get { return Translation[Current]["ugc3s4_8_desc"]; }
    }
    public static string ugc3s4_9_desc
    {
        get { return Translation[Current]["ugc3s4_9_desc"]; }
    }

    /* STORY 5 */
    public static string ugc3s5_0_desc
    {
        // Story 5 runs past index 9. It continues with ugc3s5_10_desc through ugc3s5_17_desc,
        // giving 18 entries where every other ugc2 and ugc3 story block has ten.
        get { return Translation[Current]["ugc3s5_0_desc"]; }
    }
    public static string ugc3s5_1_desc
    {
        get { return Translation[Current]["ugc3s5_1_desc"]; }
    }
    public static string ugc3s5_2_desc
    {
        get { return Translation[Current]["ugc3s5_2_desc"]; }
    }
    public static string ugc3s5_3_desc
    {
        get { return Translation[Current]["ugc3s5_3_desc"]; }
    }
    public static string ugc3s5_4_desc
    {
        get { return Translation[Current]["ugc3s5_4_desc"]; }
    }
    public static string ugc3s5_5_desc
    {
        get { return Translation[Current]["ugc3s5_5_desc"]; }
    }
    public static string ugc3s5_6_desc
    {
        get { return Translation[Current]["ugc3s5_6_desc"]; }
    }
    public static string ugc3s5_7_desc
    {
        get { return Translation[Current]["ugc3s5_7_desc"]; }
    }
    public static string ugc3s5_8_desc
    {
        get { return Translation[Current]["ugc3s5_8_desc"]; }
    }
    public static string ugc3s5_9_desc
    {
        get { return Translation[Current]["ugc3s5_9_desc"]; }
    }
    /// <summary>
    /// Because of these eight extra entries, code that assumes ten descriptions per story would
    /// never reach indices 10 to 17 of this story. With them, the ugc3 descriptions total 4 × 10 +
    /// 18 = 58, the same count as the ugc3 name keys from 1 to 58.
    /// </summary>
    public static string ugc3s5_10_desc
    {
        get { return Translation[Current]["ugc3s5_10_desc"]; }
    }
    public static string ugc3s5_11_desc
    {
        get { return Translation[Current]["ugc3s5_11_desc"]; }
    }
    public static string ugc3s5_12_desc
    {
        get { return Translation[Current]["ugc3s5_12_desc"]; }
    }
    public static string ugc3s5_13_desc
    {
        get { return Translation[Current]["ugc3s5_13_desc"]; }
    }
    public static string ugc3s5_14_desc
    {
        get { return Translation[Current]["ugc3s5_14_desc"]; }
    }
    public static string ugc3s5_15_desc
    {
        get { return Translation[Current]["ugc3s5_15_desc"]; }
    }
    public static string ugc3s5_16_desc
    {
        get { return Translation[Current]["ugc3s5_16_desc"]; }
    }
    public static string ugc3s5_17_desc
    {
        // ugc3s5_17_desc is the last ugc3 key. In listing order it is at position 40 + 17 = 57,
        // the final slot of the 58 descriptions counted from 0.
        get { return Translation[Current]["ugc3s5_17_desc"]; }
    }

    //ACHIEVEMENTS NAME AND DESC
    public static string AchievementPerAspera_NAME
    {
        // Achievement strings come in pairs that share a stem: one key ends in _NAME and the other
        // in _DESC. Four stems appear in this file: PerAspera, AdAstra, TourismAge and
        // UrbanizationAge. The suffixes are uppercase, so a new achievement needs both properties,
        // with keys copied in that casing.
        get { return Translation[Current]["AchievementPerAspera_NAME"]; }
    }
    public static string AchievementPerAspera_DESC
    {
        get { return Translation[Current]["AchievementPerAspera_DESC"]; }
    }

    /// <summary>
    /// Second pair. It follows the same stem-plus-suffix rule, and its name and description keys
    /// differ only after the last underscore.
    /// </summary>
    public static string AchievementAdAstra_NAME
    {
        get { return Translation[Current]["AchievementAdAstra_NAME"]; }
    }
    public static string AchievementAdAstra_DESC
    {
        get { return Translation[Current]["AchievementAdAstra_DESC"]; }
    }

    /// <summary>
    /// Third pair. Its stem ends in Age, as does the stem of the pair after it.
    /// </summary>
    public static string AchievementTourismAge_NAME
    {
        get { return Translation[Current]["AchievementTourismAge_NAME"]; }
    }
    public static string AchievementTourismAge_DESC
    {
        get { return Translation[Current]["AchievementTourismAge_DESC"]; }
    }

    /// <summary>
    /// Fourth and last achievement pair. The blank line after it ends the achievement keys.
    /// </summary>
    public static string AchievementUrbanizationAge_NAME
    {
        get { return Translation[Current]["AchievementUrbanizationAge_NAME"]; }
    }
    public static string AchievementUrbanizationAge_DESC
    {
        get { return Translation[Current]["AchievementUrbanizationAge_DESC"]; }
    }

    /// <summary>
    /// The Loco keys run from Loco1_6 to Loco6_6. Only the first number changes, going from 1 to 6,
    /// while the trailing _6 is the same in all six keys, so code building these keys varies only
    /// the leading digit.
    /// </summary>
    public static string Loco1_6
    {
        get { return Translation[Current]["Loco1_6"]; }
    }
    public static string Loco2_6
    {
        get { return Translation[Current]["Loco2_6"]; }
    }
    public static string Loco3_6
    {
        get { return Translation[Current]["Loco3_6"]; }
    }
    public static string Loco4_6
    {
        get { return Translation[Current]["Loco4_6"]; }
    }
	public static string Loco5_6
	{
		get { return Translation[Current]["Loco5_6"]; }
	}
	public static string Loco6_6
	{
		get { return Translation[Current]["Loco6_6"]; }
	}


	/* DLC3 */

	/* DLC3 Title */
	public static string dlc3_title
	{
		// The title key starts with lowercase dlc3, while the level and chapter keys below start
		// with uppercase DLC3. Keys are passed on exactly as written, so each one has to be copied
		// with its own casing.
		get { return Translation[Current]["dlc3_title"]; }
	}
	// Level Title
	public static string DLC3_Level1
	{
		// There are thirty level title keys, DLC3_Level1 to DLC3_Level30. They are numbered from 1
		// in one continuous run with no story part, and blank lines group them in fives only for
		// layout.
		get { return Translation[Current]["DLC3_Level1"]; }
	}
	public static string DLC3_Level2
	{
		get { return Translation[Current]["DLC3_Level2"]; }
	}
	public static string DLC3_Level3
	{
		get { return Translation[Current]["DLC3_Level3"]; }
	}
	public static string DLC3_Level4
	{
		get { return Translation[Current]["DLC3_Level4"]; }
	}
	public static string DLC3_Level5
	{
		get { return Translation[Current]["DLC3_Level5"]; }
	}

	/// <summary>
	/// Level numbers continue from 5 without restarting. The grouping in fives does not show up in
	/// the keys.
	/// </summary>
	public static string DLC3_Level6
	{
		get { return Translation[Current]["DLC3_Level6"]; }
	}
	public static string DLC3_Level7
	{
		get { return Translation[Current]["DLC3_Level7"]; }
	}
	public static string DLC3_Level8
	{
		get { return Translation[Current]["DLC3_Level8"]; }
	}
	public static string DLC3_Level9
	{
		get { return Translation[Current]["DLC3_Level9"]; }
	}
	public static string DLC3_Level10
	{
		get { return Translation[Current]["DLC3_Level10"]; }
	}

	public static string DLC3_Level11
	{
		get { return Translation[Current]["DLC3_Level11"]; }
	}
	public static string DLC3_Level12
	{
		get { return Translation[Current]["DLC3_Level12"]; }
	}
	public static string DLC3_Level13
	{
		get { return Translation[Current]["DLC3_Level13"]; }
	}
	public static string DLC3_Level14
	{
		get { return Translation[Current]["DLC3_Level14"]; }
	}
	public static string DLC3_Level15
	{
		get { return Translation[Current]["DLC3_Level15"]; }
	}

	public static string DLC3_Level16
	{
		get { return Translation[Current]["DLC3_Level16"]; }
	}
	public static string DLC3_Level17
	{
		get { return Translation[Current]["DLC3_Level17"]; }
	}
	public static string DLC3_Level18
	{
		get { return Translation[Current]["DLC3_Level18"]; }
	}
	public static string DLC3_Level19
	{
		get { return Translation[Current]["DLC3_Level19"]; }
	}
	public static string DLC3_Level20
	{
		get { return Translation[Current]["DLC3_Level20"]; }
	}

	/// <summary>
	/// Levels 21 to 25 form the fifth group of five, which starts at (5 − 1) × 5 + 1 = 21.
	/// </summary>
	public static string DLC3_Level21
	{
		get { return Translation[Current]["DLC3_Level21"]; }
	}
	public static string DLC3_Level22
	{
		get { return Translation[Current]["DLC3_Level22"]; }
	}
	public static string DLC3_Level23
	{
		get { return Translation[Current]["DLC3_Level23"]; }
	}
	public static string DLC3_Level24
	{
		get { return Translation[Current]["DLC3_Level24"]; }
	}
	public static string DLC3_Level25
	{
		get { return Translation[Current]["DLC3_Level25"]; }
	}

	/// <summary>
	/// This last group ends at DLC3_Level30, the highest DLC3 level number.
	/// </summary>
	public static string DLC3_Level26
	{
		get { return Translation[Current]["DLC3_Level26"]; }
	}
	public static string DLC3_Level27
	{
		get { return Translation[Current]["DLC3_Level27"]; }
	}
	public static string DLC3_Level28
	{
		get { return Translation[Current]["DLC3_Level28"]; }
	}
	public static string DLC3_Level29
	{
		get { return Translation[Current]["DLC3_Level29"]; }
	}
	public static string DLC3_Level30
	{
		get { return Translation[Current]["DLC3_Level30"]; }
	}

	// Chapter Title
	public static string DLC3_Chapter1
	{
		// The chapter keys are numbered 1 to 3 on their own and do not depend on the level
		// numbers. No getter here ties a level to a chapter, so any such mapping happens outside
		// these properties.
		get { return Translation[Current]["DLC3_Chapter1"]; }
	}
	public static string DLC3_Chapter2
	{
		get { return Translation[Current]["DLC3_Chapter2"]; }
	}
	public static string DLC3_Chapter3
	{
		get { return Translation[Current]["DLC3_Chapter3"]; }
	}

	/* DLC4 */

	/* DLC4 Title */
	public static string dlc4_title
	{
		// As with DLC3, the DLC4 title key is lowercase while the level keys start with uppercase
		// DLC4, and the description keys use lowercase dlc4s.
		get { return Translation[Current]["dlc4_title"]; }
	}

	/* Story 1 */
	// Level Title
	public static string DLC4_Level1
	{
		// DLC4 lists each level title next to a description key. In story 1 the description index
		// is the level number minus 1, so DLC4_Level1 goes with dlc4s1_0_desc and DLC4_Level10
		// goes with dlc4s1_9_desc.
		get { return Translation[Current]["DLC4_Level1"]; }
	}
	public static string dlc4s1_0_desc
	{
		get { return Translation[Current]["dlc4s1_0_desc"]; }
	}

	/// <summary>
	/// Worked case of the same offset: level 2 minus 1 gives index 1, the key just below.
	/// </summary>
	public static string DLC4_Level2
	{
		get { return Translation[Current]["DLC4_Level2"]; }
	}
	public static string dlc4s1_1_desc
	{
		get { return Translation[Current]["dlc4s1_1_desc"]; }
	}

	public static string DLC4_Level3
	{
		get { return Translation[Current]["DLC4_Level3"]; }
	}
	public static string dlc4s1_2_desc
	{
		get { return Translation[Current]["dlc4s1_2_desc"]; }
	}

	public static string DLC4_Level4
	{
		get { return Translation[Current]["DLC4_Level4"]; }
	}
	public static string dlc4s1_3_desc
	{
		get { return Translation[Current]["dlc4s1_3_desc"]; }
	}

	public static string DLC4_Level5
	{
		get { return Translation[Current]["DLC4_Level5"]; }
	}
	public static string dlc4s1_4_desc
	{
		get { return Translation[Current]["dlc4s1_4_desc"]; }
	}

	public static string DLC4_Level6
	{
		get { return Translation[Current]["DLC4_Level6"]; }
	}
	public static string dlc4s1_5_desc
	{
		get { return Translation[Current]["dlc4s1_5_desc"]; }
	}

	public static string DLC4_Level7
	{
		get { return Translation[Current]["DLC4_Level7"]; }
	}
	public static string dlc4s1_6_desc
	{
		get { return Translation[Current]["dlc4s1_6_desc"]; }
	}

	public static string DLC4_Level8
	{
		get { return Translation[Current]["DLC4_Level8"]; }
	}
	public static string dlc4s1_7_desc
	{
		get { return Translation[Current]["dlc4s1_7_desc"]; }
	}

	public static string DLC4_Level9
	{
		get { return Translation[Current]["DLC4_Level9"]; }
	}
	public static string dlc4s1_8_desc
	{
		get { return Translation[Current]["dlc4s1_8_desc"]; }
	}

	/// <summary>
	/// Level 10 minus 1 gives index 9, the last story 1 index. This matches the ten-per-story limit
	/// used by the ugc blocks.
	/// </summary>
	public static string DLC4_Level10
	{
		get { return Translation[Current]["DLC4_Level10"]; }
	}
	public static string dlc4s1_9_desc
	{
		get { return Translation[Current]["dlc4s1_9_desc"]; }
	}

	/// <summary>
	/// Level numbers keep counting across stories, but description indices start again.
	/// DLC4_Level11 therefore goes with dlc4s2_0_desc, the first story 2 entry, even though it sits
	/// above the Story 2 label.
	/// </summary>
	public static string DLC4_Level11
	{
		get { return Translation[Current]["DLC4_Level11"]; }
	}
	public static string dlc4s2_0_desc
	{
		get { return Translation[Current]["dlc4s2_0_desc"]; }
	}

	/* Story 2 */
	// Level Title
	public static string DLC4_Level12
	{
		// From this level onward, the story 2 index is the level number minus 11. For example,
		// DLC4_Level12 gives 12 − 11 = 1, which is dlc4s2_1_desc.
		get { return Translation[Current]["DLC4_Level12"]; }
	}
	public static string dlc4s2_1_desc
	{
		get { return Translation[Current]["dlc4s2_1_desc"]; }
	}

	public static string DLC4_Level13
	{
		get { return Translation[Current]["DLC4_Level13"]; }
	}
}
