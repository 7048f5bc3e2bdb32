/*
 * Static entry point that forwards a JSON string to JSONNode.Parse and returns its result.
 */
namespace UTNotifications
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
