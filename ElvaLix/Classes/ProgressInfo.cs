/*
 * Event data carrying a percentage and an account name.
 */
namespace ElvaLix.Classes
{
    public class ProgressInfo : EventArgs
    {
        public int Percent;
        public string Account;
    }
}
