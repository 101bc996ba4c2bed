/*
 * Holds one shared default DateTime in a public static field, which any code can reassign.
 */
using System;

namespace ZalneNex {
	public class PublicConst {
		public PublicConst() {
		}

		public static DateTime DEFAULT_DATETIME = new DateTime(2000, 1, 1);
	}
}
