/*
 * Declares key-value persistence for strings, ints and floats: each read returns a bool and hands
 * back the value through an out parameter, with delete and flush alongside.
 */
using System;

namespace Pellaren.DataHolder
{
	public interface IPersistentDataHolder
	{
		bool ReadString(String key, out String value);
		bool ReadInt(String key, out Int32 value);
		bool ReadFloat(String key, out Single value);

		void Write(String key, String value);
		void Write(String key, Int32 value);
		void Write(String key, Single value);

		void Delete(String key);
		void Flush();
		Boolean SynchronizationRequired { get; }
	}
}
