using System.Collections;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The list of advanced properties of a controller or RCU: an ArrayList of TKeyValuePair
	/// items, typed for reading and adding.
	/// </summary>
	public class TKeyValuePairList : ArrayList
	{
		public TKeyValuePairList()
		{
		}

		public new TKeyValuePair this[int index]
		{
			get { return (TKeyValuePair)base[index]; }
			set { base[index] = value; }
		}

		public int Add(TKeyValuePair item)
		{
			return base.Add(item);
		}
	}
}
