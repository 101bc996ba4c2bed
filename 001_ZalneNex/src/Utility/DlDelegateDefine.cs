/*
 * Declares delegate types for zero to four arguments, both void and value-returning. Code inside
 * the ZalneNex.Utility namespace binds to these names before the System ones brought in by using.
 */
using System;

namespace ZalneNex.Utility {
	#region Action
	public delegate void Action();

	public delegate void Action<T1>(T1 t1);

	public delegate void Action<T1, T2>(T1 t1, T2 t2);

	public delegate void Action<T1, T2, T3>(T1 t1, T2 t2, T3 t3);

	public delegate void Action<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
	#endregion

	#region Func
	public delegate TResult Func<TResult>();

	/// <summary>
	/// Unlike System.Func, the result type comes first here. So Func&lt;string, int&gt; takes a
	/// string and returns an int.
	/// </summary>
	public delegate TResult Func<TResult, T1>(T1 t1);

	public delegate TResult Func<TResult, T1, T2>(T1 t1, T2 t2);

	public delegate TResult Func<TResult, T1, T2, T3>(T1 t1, T2 t2, T3 t3);

	public delegate TResult Func<TResult, T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
	#endregion

}
