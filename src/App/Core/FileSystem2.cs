namespace App.Core
{
    public class FileSystem2
    {
    }
}
