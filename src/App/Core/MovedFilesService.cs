namespace App.Core
{
    public class MovedFilesService
    {
    }
}
