/*
 * Holds nine signed-byte weights that protobuf-net serializes under member numbers 1 to 9. Reset
 * sets every weight to zero, and ToString prints them all with short labels.
 */
using ProtoBuf;

namespace Game
{
   [ProtoContract]
   public struct HeuristicWeights
   {
      /// <summary>
      /// The ProtoMember numbers identify each field in serialized data, so renumbering them breaks
      /// reading previously stored weights.
      /// </summary>
      [ProtoMember(1)] public sbyte PlayHigh;
      [ProtoMember(2)] public sbyte PassAllHigh;
      [ProtoMember(3)] public sbyte PlayFirstHigh;
      [ProtoMember(4)] public sbyte DumpPointCards;
      [ProtoMember(5)] public sbyte ShootHeartsHigh;
      [ProtoMember(6)] public sbyte AvoidHeartSuit;
      [ProtoMember(7)] public sbyte DumpQueenHigh;
      [ProtoMember(8)] public sbyte DumpQueenWeight;
      [ProtoMember(9)] public sbyte StartRoundSafe;

      public void Reset()
      {
         PlayHigh = 0;
         PassAllHigh = 0;
         PlayFirstHigh = 0;
         DumpPointCards = 0;
         ShootHeartsHigh = 0;
         AvoidHeartSuit = 0;
         DumpQueenHigh = 0;
         DumpQueenWeight = 0;
         StartRoundSafe = 0;
      }

      public override string ToString()
      {
         return string.Format(
            "PH: {0}, PAH: {1}, P1H {2}, DPC: {3}, SHH: {4}, AHS: {5}, DQH: {6}, DQW: {7}, SRS: {8}",
            this.PlayHigh, this.PassAllHigh, this.PlayFirstHigh, this.DumpPointCards, this.ShootHeartsHigh,
            this.AvoidHeartSuit, this.DumpQueenHigh, this.DumpQueenWeight, this.StartRoundSafe);
      }
   }
}
