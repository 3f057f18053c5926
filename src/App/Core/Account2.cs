namespace App.Core
{
    public class Account2
    {
    }
}
