namespace App.Core
{
    public class ContentLoader
    {
    }
}
