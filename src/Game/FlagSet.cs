/*
 * Holds thirteen sbyte slots; the constructor sets Slot01, Slot04, Slot05 and Slot09 to 1 and the
 * rest to 0.
 */
using ProtoBuf ;

using Utilities ;
using App.Widgets ;
using App.Core ;

namespace Game
{
	public struct FlagSet
	{
		public sbyte Slot01 ;
		public sbyte Slot02 ;
		public sbyte Slot03 ;
		public sbyte Slot04 ;
		public sbyte Slot05 ;
		public sbyte Slot06 ;
		public sbyte Slot07 ;
		public sbyte Slot08 ;
		public sbyte Slot09 ;
		public sbyte Slot10 ;
		public sbyte Slot11 ;
		public sbyte Slot12 ;
		public sbyte Slot13 ;

		/// <summary>
		/// FlagSet is a struct, so new FlagSet() with no argument skips this constructor and leaves
		/// every slot 0.
		/// </summary>
		public FlagSet( byte saveVer = 0 )
		{
			Slot01 = 1 ;
			Slot02 = 0 ;
			Slot03 = 0 ;
			Slot04 = 1 ;
			Slot05 = 1 ;
			Slot06 = 0 ;
			Slot07 = 0 ;
			Slot08 = 0 ;
			Slot09 = 1 ;
			Slot10 = 0 ;
			Slot11 = 0 ;
			Slot12 = 0 ;
			Slot13 = 0 ;
		}
	}
}
