namespace App.Core
{
    public class ByteArrays
    {
    }
}
