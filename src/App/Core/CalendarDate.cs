namespace App.Core
{
    public struct CalendarDate
    {
    }
}
