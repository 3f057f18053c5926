/*
 * Holds twenty signed-byte rule values as ten A and B pairs, read-only properties that each return
 * one of those fields, and a constructor that assigns a fixed set of defaults to all twenty.
 */
namespace Game {
	public struct RuleSettings {
		public sbyte Rule1A;
		public sbyte Rule1B;
		public sbyte Rule2A;
		public sbyte Rule2B;
		public sbyte Rule3A;
		public sbyte Rule3B;
		public sbyte Rule4A;
		public sbyte Rule4B;
		public sbyte Rule5A;
		public sbyte Rule5B;
		public sbyte Rule6A;
		public sbyte Rule6B;
		public sbyte Rule7A;
		public sbyte Rule7B;
		public sbyte Rule8A;
		public sbyte Rule8B;
		public sbyte Rule9A;
		public sbyte Rule9B;
		public sbyte Rule10A;
		public sbyte Rule10B;

		/// <summary>
		/// Each property reads its field's current value, so a write to a field shows through its
		/// property at once.
		/// </summary>
		public sbyte aLB => Rule1A;
		public sbyte aLb => Rule1B;
		public sbyte aLC => Rule2A;
		public sbyte aLc => Rule2B;
		public sbyte aLD => Rule3A;
		public sbyte aLd => Rule3B;
		public sbyte LogLevel => Rule4A;
		public sbyte aLe => Rule4B;
		public sbyte aLF => Rule5A;
		public sbyte aLf => Rule5B;
		public sbyte aLG => Rule6A;
		public sbyte aLg => Rule6B;
		public sbyte aLH => Rule7A;
		public sbyte aLh => Rule7B;
		public sbyte aLI => Rule8A;
		public sbyte aLi => Rule8B;
		public sbyte aLJ => Rule9A;
		public sbyte aLj => Rule9B;
		public sbyte aLK => Rule10A;
		public sbyte aLk => Rule10B;

		/// <summary>
		/// A RuleSettings made with default or new RuleSettings() has every field set to 0, not
		/// these values; only this constructor assigns them.
		/// </summary>
		public RuleSettings(bool e) {

			Rule1A = 1;
			Rule1B = 1;
			Rule2A = 1;
			Rule2B = 0;
			Rule3A = 0;
			Rule3B = 0;
			Rule4A = 1;
			Rule4B = 1;
			Rule5A = 0;
			Rule5B = 1;
			Rule6A = 1;
			Rule6B = 0;
			Rule7A = 0;
			Rule7B = 1;
			Rule8A = 0;
			Rule8B = 0;

			Rule9A = 1;
			Rule9B = 1;
			Rule10A = 0;
			Rule10B = 1;
		}
	}
}
