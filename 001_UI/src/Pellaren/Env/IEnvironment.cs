/*
 * Declares what the hosting environment offers: an id and locale, opening web pages, named integer
 * stats and achievements, and several URL properties.
 */
using System;

namespace Pellaren.Env
{
	public interface IEnvironment
	{
		String Id { get; }
		void ShowWebPage(String url, Boolean forceExternal = false);
		String LocaleId { get; }

		void StatIncreaseTo(String name, Int32 value);
		void StatAdd(String name, Int32 delta);
		void Achieve(String name);
		void ResetAllStats();

		String PromoUrl { get; }
		String TrainValleyWorldUrl { get; }
		String TrainValleyOriginsUrl { get; }
	}
}
