/*
 * Deserializes a ChannelPair from bytes and, when the result is not null, calls FlushChannels on
 * it before returning it.
 */
namespace Game
{
    public static class ChannelExtensions
    {
        public static ClientSession.ChannelPair DeserializeChannelPair(this byte[] data)
        {
            ClientSession.ChannelPair pair = NetworkMessages.DeserializeObject<ClientSession.ChannelPair>(data);
            if (pair == null)
            {
                return null;
            }

            pair.FlushChannels();
            return pair;
        }
    }
}
