namespace App.Core
{
    public class BlockExpiry
    {
    }
}
