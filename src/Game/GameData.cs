/*
 * Defines the protobuf-serialized parts of a saved game: a seventeen-cell grid, a player record
 * whose active array is chosen by PlayerCount, a board holding the grid and a five-entry score
 * array, and a SaveData root that owns one board and one player record. SaveData creates both
 * parts and then resets them through GameOptions and PlayerSetup, which take the fields by
 * reference. Copy constructors copy arrays through ArrayHelper.CloneArray, while CellGrid, being a
 * struct, is copied by plain assignment.
 */
using System.Collections.Concurrent ;
using System.Net.Sockets;

using ProtoBuf ;

using Utilities ;

using App.Core ;

namespace Game
{
	public class GameData
	{
		/// <summary>
		/// Protobuf identifies each cell by its field number, so renumbering these members breaks
		/// reading data already written.
		/// </summary>
		[ProtoContract]
		public struct CellGrid
		{
			[ProtoMember(1)] public sbyte Cell01;
			[ProtoMember(2)] public sbyte Cell02;
			[ProtoMember(3)] public sbyte Cell03;
			[ProtoMember(4)] public sbyte Cell04;
			[ProtoMember(5)] public sbyte Cell05;
			[ProtoMember(6)] public sbyte Cell06;
			[ProtoMember(7)] public sbyte Cell07;
			[ProtoMember(8)] public sbyte Cell08;
			[ProtoMember(9)] public sbyte Cell09;
			[ProtoMember(10)] public sbyte Cell10;
			[ProtoMember(11)] public sbyte Cell11;
			[ProtoMember(12)] public sbyte Cell12;
			[ProtoMember(13)] public sbyte Cell13;
			[ProtoMember(14)] public sbyte Cell14;
			[ProtoMember(15)] public sbyte Cell15;
			[ProtoMember(16)] public sbyte Cell16;
			[ProtoMember(17)] public sbyte Cell17;

			/// <summary>
			/// Only the first nine cells come from arguments; Cell10 to Cell17 are forced to 0.
			/// </summary>
			public CellGrid( sbyte cell01 , sbyte cell02 ,sbyte cell03 , sbyte cell04 ,
				sbyte cell05 , sbyte cell06 ,sbyte cell07 , sbyte cell08 ,
				sbyte cell09 )
			{
				this.Cell01 = cell01 ;
				this.Cell02 = cell02 ;
				this.Cell03 = cell03 ;
				this.Cell04 = cell04 ;
				this.Cell05 = cell05 ;
				this.Cell06 = cell06 ;
				this.Cell07 = cell07 ;
				this.Cell08 = cell08 ;
				this.Cell09 = cell09 ;


				this.Cell10 = 0 ;
				this.Cell11 = 0 ;
				this.Cell12 = 0 ;
				this.Cell13 = 0 ;
				this.Cell14 = 0 ;
				this.Cell15 = 0 ;
				this.Cell16 = 0 ;
				this.Cell17 = 0 ;
			}

			/// <summary>
			/// Compares Cell01 to Cell09 and stops at the first difference; grids that differ only
			/// in Cell10 to Cell17 still match. The in modifier passes r by read-only reference
			/// instead of copying the struct.
			/// </summary>
			public bool MatchesCells( in GameData.CellGrid r )
			{
				if( Cell01 != r.Cell01 )
				{
					return false ;
				}

				if( Cell02 != r.Cell02 )
				{
					return false ;
				}

				if( Cell03 != r.Cell03 )
				{
					return false ;
				}

				if( Cell04 != r.Cell04 )
				{
					return false ;
				}

				if( Cell05 != r.Cell05 )
				{
					return false ;
				}

				if( Cell06 != r.Cell06 )
				{
					return false ;
				}

				if( Cell07 != r.Cell07 )
				{
					return false ;
				}

				if( Cell08 != r.Cell08 )
				{
					return false ;
				}

				if( Cell09 != r.Cell09 )
				{
					return false ;
				}

				return true;
			}
		};

		/// <summary>
		/// PlayerCount 3 makes GetCell and SetCell use ThreePlayerCells, 4 makes them use
		/// FourPlayerCells, and any other value is rejected.
		/// </summary>
		[ProtoContract]
		public class PlayerRecord
		{
			[ProtoMember(1)] public sbyte PlayerCount ;
			[ProtoMember(2)] public sbyte[] ThreePlayerCells ;
			[ProtoMember(3)] public sbyte[] FourPlayerCells ;

			public PlayerRecord()
			{
				PlayerCount = 0 ;
				ThreePlayerCells = new sbyte[5];
				FourPlayerCells = new sbyte[5];
			}

			public PlayerRecord( GameData.PlayerRecord rhs )
			{
				// A null source logs and leaves PlayerCount 0 and both arrays null, which GetCell,
				// SetCell and IsEqualTo all reject.
				if( rhs == null )
				{
					Log2.LogNoteD( null ) ;
					return ;
				}

				PlayerCount = rhs.PlayerCount ;

				ThreePlayerCells = ArrayHelper.CloneArray<sbyte>( rhs.ThreePlayerCells , true ) ;
				FourPlayerCells = ArrayHelper.CloneArray<sbyte>( rhs.FourPlayerCells , true ) ;
			}

			/// <summary>
			/// Returns 0 on every failure, which a caller cannot tell from a stored 0. Example:
			/// PlayerCount 3 and index 2 give ThreePlayerCells[2]; PlayerCount 2 passes the first
			/// two checks and ends at the Bad NumPlayers log.
			/// </summary>
			public sbyte GetCell( int index )
			{
				if( PlayerCount == 0 || ThreePlayerCells == null || FourPlayerCells == null )
				{
					Log2.LogNoteR( null ) ;

					return 0 ;
				}

				if( index < 0 || index >= 5 )
				{
					Log2.LogStep( "Bad index: " + index.ToString() ) ;

					return 0 ;
				}


				if( PlayerCount == 3 )
				{
					return ThreePlayerCells[index] ;
				}
				else
					if( PlayerCount == 4 )
					{
						return FourPlayerCells[index] ;
					}


				Log2.LogStep( "Bad NumPlayers: " + PlayerCount.ToString() ) ;

				return 0 ;
			}

			/// <summary>
			/// Mirrors GetCell, writing only into the array that PlayerCount selects and returning
			/// false instead of throwing on an unusable record or index.
			/// </summary>
			public bool SetCell( int index , sbyte num )
			{
				if( PlayerCount == 0 || ThreePlayerCells == null || FourPlayerCells == null )
				{
					Log2.LogNoteR( null ) ;

					return false ;
				}

				if( index < 0 || index >= 5 )
				{
					Log2.LogStep( "Bad index: " + index.ToString() ) ;

					return false ;
				}


				if( PlayerCount == 3 )
				{
					ThreePlayerCells[index] = num ;
					return true ;
				}
				else
					if( PlayerCount == 4 )
					{
						FourPlayerCells[index] = num ;
						return true ;
					}


				Log2.LogStep( "Bad NumPlayers: " + PlayerCount.ToString() ) ;

				return false ;
			}

			/// <summary>
			/// Nulls and lengths are checked first so the loops cannot index past either array.
			/// Both arrays are compared whatever PlayerCount is, so a difference in the inactive
			/// one still makes the records unequal.
			/// </summary>
			public bool IsEqualTo( GameData.PlayerRecord rhs )
			{
				if( rhs == null )
				{
					Log2.LogNoteD( null ) ;
					return false ;
				}

				if( rhs.ThreePlayerCells == null || rhs.FourPlayerCells == null )
				{
					Log2.LogNoteR( null ) ;
					return false ;
				}

				if( ThreePlayerCells == null || FourPlayerCells == null )
				{
					Log2.LogNoteH( null ) ;
					return false ;
				}

				if( rhs.ThreePlayerCells.Length != ThreePlayerCells.Length )
				{
					Log2.LogStep( "CompPlayerPerson3 Length problem." ) ;

					return false ;
				}

				if( rhs.FourPlayerCells.Length != FourPlayerCells.Length )
				{
					Log2.LogStep( "CompPlayerPerson4 Length problem." ) ;

					return false ;
				}

				if( rhs.PlayerCount != PlayerCount )
				{
					return false ;
				}

				for( int i = 0 ; i < rhs.ThreePlayerCells.Length ; i++ )
				{
					if( rhs.ThreePlayerCells[i] != ThreePlayerCells[i] )
					{
						return false ;
					}
				}


				for( int i = 0 ; i < rhs.FourPlayerCells.Length ; i++ )
				{
					if( rhs.FourPlayerCells[i] != FourPlayerCells[i] )
					{
						return false ;
					}
				}

				return true ;
			}

			public override string ToString()
			{
				return string.Format("{0} ({1}) ({2})" , PlayerCount , ArrayHelper.ArrayToString<sbyte>( ThreePlayerCells ) , ArrayHelper.ArrayToString<sbyte>( FourPlayerCells ) ) ;
			}


		};

		/// <summary>
		/// TrickCounts returns the same array as Scores, so writes through either name show through
		/// both.
		/// </summary>
		[ProtoContract]
		public class BoardState
		{
			[ProtoMember(1)] public GameData.CellGrid Grid ;
			[ProtoMember(2)] public sbyte[] Scores = new sbyte[5] ;
			public sbyte[] TrickCounts => Scores ;

			public BoardState()
			{
			}

			public BoardState( GameData.BoardState rhs )
			{
				// A null source logs and keeps the defaults: a zeroed Grid and a new five-entry
				// Scores.
				if( rhs == null )
				{
					Log2.LogNoteD( null ) ;
					return ;
				}

				Grid = rhs.Grid ;

				Scores = ArrayHelper.CloneArray<sbyte>( rhs.Scores , false ) ;
			}
		};

		/// <summary>
		/// bNg and bNH read and write the same fields as Board and Players.
		/// </summary>
		[ProtoContract]
		public class SaveData
		{
			[ProtoMember(1)] public GameData.BoardState Board ;
			[ProtoMember(2)] public GameData.PlayerRecord Players ;
			public GameData.BoardState bNg { get => Board ; set => Board = value ; }
			public GameData.PlayerRecord bNH { get => Players ; set => Players = value ; }

			public SaveData()
			{
				Board = new GameData.BoardState() ;
				Players = new GameData.PlayerRecord() ;
				// ResetAll must run after both parts exist, because it takes Board.Grid by
				// reference and would throw on a null Board.
				ResetAll() ;
			}

			/// <summary>
			/// Players and Board are passed by reference, so PlayerSetup may replace those
			/// instances rather than only edit them.
			/// </summary>
			public void ResetAll()
			{
				GameOptions.ResetRules( ref Board.Grid ) ;
				PlayerSetup.Randomize( ref Players ) ;
				PlayerSetup.ResetRanking( ref Board ) ;
			}
		};

	}
}
