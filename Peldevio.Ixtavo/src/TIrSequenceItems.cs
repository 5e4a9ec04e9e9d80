/*
 * Sequence items are either key presses, delays or raw code entries, with a shared abstract base
 * holding the name, the repeat flag and two number flags. Clone hands off to each subclass's
 * GetCopy. Each GetCopy builds a fresh instance with the parameterless constructor, then copies
 * every field: flags and times by value, strings through String.Copy. The copy therefore shares no
 * string or command set object with its source.
 */
using System;

namespace Peldevio.Ixtavo
{
	public abstract class TIrSequenceItem : ICloneable
	{
		private bool m_repeat;
		private bool m_numberFollows;
		private bool m_numberRepeats;
		private string m_name;

		public bool Repeat {get { return m_repeat; } set {m_repeat = value; } }
		public bool NumberFollows {get { return m_numberFollows; } set {m_numberFollows = value; } }
		/// <summary>
		/// No constructor sets these two flags, so they start false; every GetCopy carries them
		/// over.
		/// </summary>
		public bool NumberRepeats {get { return m_numberRepeats; } set {m_numberRepeats = value; } }

		public string Name {get { return m_name; } set {m_name = value; } }

		/// <summary>
		/// Clone depends on this, so a new subclass must copy all of its own fields here as well as
		/// the base flags and Name.
		/// </summary>
		public abstract object GetCopy() ;

		public TIrSequenceItem() {}

		public TIrSequenceItem(string name, bool repeat) {
			m_name = name;
			m_repeat = repeat ;
		}

		public object Clone() {
			return GetCopy();
		}
	}

	public class TIrSequenceKeyItem : TIrSequenceItem
	{
		private string m_value;
		private long m_downTime;
		private TCommandSet m_commandSet;

		public string Value {get { return m_value; } set {m_value = value; } }
		public long DownTime {get { return m_downTime; } set {m_downTime = value; } }
		public TCommandSet CommandSet {get { return m_commandSet; } set {m_commandSet = value; } }

		public TIrSequenceKeyItem(string name, string val, long downTime, TCommandSet commandSet, bool repeat) : base(name, repeat){
			m_value = val ;
			m_downTime = downTime ;
			m_commandSet = commandSet ;
		}

		public TIrSequenceKeyItem() : base(string.Empty, false){}

		public override object GetCopy() {
			TIrSequenceKeyItem item = new TIrSequenceKeyItem();
			item.Repeat = Repeat;
			item.NumberFollows = NumberFollows;
			item.NumberRepeats = NumberRepeats;

			// A null Name is skipped, so the copy keeps the string.Empty set by the parameterless
			// constructor: a source with Name null gives a copy with Name "".
			if (Name != null) {
				item.Name = System.String.Copy(this.Name);
			}

			if (Value != null) {
				item.Value = System.String.Copy(this.Value);
			}

			item.DownTime = DownTime;

			// The copy gets a new TCommandSet built only from a copy of Number, so changing the
			// copy's command set leaves the source's untouched.
			if (CommandSet != null) {
				item.CommandSet = new TCommandSet(System.String.Copy(CommandSet.Number));
			}

			return item;
		}

	}

	public class TIrSequenceDelayItem : TIrSequenceItem
	{
		private long m_delayTime;

		public long DelayTime {get { return m_delayTime; } set {m_delayTime = value; } }

		public TIrSequenceDelayItem(string name, long delayTime, bool repeat) : base(name, repeat){
			m_delayTime = delayTime ;
		}

		public TIrSequenceDelayItem() : base(string.Empty, false){}

		public override object GetCopy() {
			TIrSequenceDelayItem item = new TIrSequenceDelayItem();
			item.Repeat = Repeat;
			item.NumberFollows = NumberFollows;
			item.NumberRepeats = NumberRepeats;
			
			if (Name != null) {
				item.Name = System.String.Copy(this.Name);
			}

			item.DelayTime = DelayTime;

			return item;
		}
		
	}

	public class TIrSequenceCodeItem : TIrSequenceItem
	{
		private string m_data;
		private long m_downTime;

		public string Data {get { return m_data; } set {m_data = value; } }
		public long DownTime {get { return m_downTime; } set {m_downTime = value; } }

		public TIrSequenceCodeItem(string name, string data, long downTime, bool repeat) : base(name, repeat){
			m_data = data ;
			m_downTime = downTime ;
		}

		public TIrSequenceCodeItem() : base(string.Empty, false){}

		public override object GetCopy() {
			TIrSequenceCodeItem item = new TIrSequenceCodeItem();
			item.Repeat = Repeat;
			item.NumberFollows = NumberFollows;
			item.NumberRepeats = NumberRepeats;
			
			if (Name != null) {
				item.Name = System.String.Copy(this.Name);
			}

			if (Data != null) {
				item.Data = System.String.Copy(this.Data);
			}

			item.DownTime = DownTime;

			return item;
		}
	}
}
