/*
 * Turns a string into a value of struct type T through Enum.Parse, casting the boxed result.
 */
using System;

namespace GARMEREL.Lib {
	public static class SOLRITRAEnumHelper {
		public static T Parse<T>(string value) where T : struct {
			return (T)Enum.Parse(typeof(T), value);
		}
	}
}
