namespace App.Core
{
    public class BinaryData
    {
    }
}
