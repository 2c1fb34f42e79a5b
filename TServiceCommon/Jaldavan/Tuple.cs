/*
 * A mutable generic pair whose two values, of independent types, are set by the constructor and
 * can be reassigned later.
 */
namespace Jaldavan
{
    using System;
    
    public class Tuple<T1, T2>
	{
		private T1 _Value1;
		private T2 _Value2;

		public T1 Value1
		{
			get { return _Value1; }
			set { _Value1 = value; }
		}
		public Tuple(T1 v1, T2 v2)
		{
			this.Value1 = v1;
		    this.Value2 = v2;
		}

		public T2 Value2
		{
			get { return _Value2; }
			set { _Value2 = value; }
		}
	}
}
