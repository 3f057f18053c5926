namespace App.Core
{
    public class ArchiveReader
    {
    }
}
