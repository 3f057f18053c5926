namespace App.Core
{
    public class ZlibLoader
    {
    }
}
