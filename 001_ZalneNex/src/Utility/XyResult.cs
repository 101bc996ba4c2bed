/*
 * Generic holders for two to ten values in public writable fields r1 to r10. Each class inherits
 * from the one with one fewer value, and its constructor forwards the leading values to the base.
 * An XyResultN can thus be passed wherever a smaller one is expected, and the receiver reads only
 * the leading fields it knows.
 */
using System.Windows.Forms;

namespace ZalneNex.Utility {
	/// <summary>
	/// Equals is not overridden, so two holders with the same values still compare unequal unless
	/// they are the same object.
	/// </summary>
	public class XyResult2<T1, T2> {
		public T1 r1;
		public T2 r2;

		public XyResult2(T1 r1, T2 r2) {
			this.r1 = r1;
			this.r2 = r2;
		}
	}
	/// <summary>
	/// Adds r3 only; the base constructor sets r1 and r2 first.
	/// </summary>
	public class XyResult3<T1, T2, T3> : XyResult2<T1, T2> {
		public T3 r3;

		public XyResult3(T1 r1, T2 r2, T3 r3)
			: base(r1, r2) {
			this.r3 = r3;
		}
	}
	public class XyResult4<T1, T2, T3, T4> : XyResult3<T1, T2, T3> {
		public T4 r4;

		public XyResult4(T1 r1, T2 r2, T3 r3, T4 r4)
			: base(r1, r2, r3) {
				this.r4 = r4;
		}
	}
	public class XyResult5<T1, T2, T3, T4, T5> : XyResult4<T1, T2, T3, T4> {
		public T5 r5;

		public XyResult5(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5)
			: base(r1, r2, r3, r4) {
				this.r5 = r5;
		}
	}
	public class XyResult6<T1, T2, T3, T4, T5,T6> : XyResult5<T1, T2, T3, T4, T5> {
		public T6 r6;

		public XyResult6(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5,T6 r6)
			: base(r1, r2, r3, r4, r5) {
				this.r6 = r6;
		}
	}
	public class XyResult7<T1, T2, T3, T4, T5, T6, T7> : XyResult6<T1, T2, T3, T4, T5,T6> {
		public T7 r7;

		public XyResult7(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5, T6 r6, T7 r7)
			: base(r1, r2, r3, r4, r5, r6) {
				this.r7 = r7;
		}
	}
	public class XyResult8<T1, T2, T3, T4, T5, T6, T7, T8> : XyResult7<T1, T2, T3, T4, T5, T6, T7> {
		public T8 r8;

		public XyResult8(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5, T6 r6, T7 r7, T8 r8)
			: base(r1, r2, r3, r4, r5, r6, r7) {
				this.r8 = r8;
		}
	}
	public class XyResult9<T1, T2, T3, T4, T5, T6, T7, T8, T9> : XyResult8<T1, T2, T3, T4, T5, T6, T7, T8> {
		public T9 r9;

		public XyResult9(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5, T6 r6, T7 r7, T8 r8, T9 r9)
			: base(r1, r2, r3, r4, r5, r6, r7, r8) {
				this.r9 = r9;
		}
	}
	/// <summary>
	/// The longest link in the chain. Its constructor sets r10 after the base chain has filled r1
	/// through r9.
	/// </summary>
	public class XyResult10<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : XyResult9<T1, T2, T3, T4, T5, T6, T7, T8, T9> {
		public T10 r10;

		public XyResult10(T1 r1, T2 r2, T3 r3, T4 r4, T5 r5, T6 r6, T7 r7, T8 r8, T9 r9, T10 r10)
			: base(r1, r2, r3, r4, r5, r6, r7, r8, r9) {
				this.r10 = r10;
		}
	}
}
