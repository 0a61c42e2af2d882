/*
 * Holds one string constant that is shared across the program.
 */
namespace Quest.Toad.Common.Constants
{
    public static class CommonConstants
    {
        public const string CallExternalMethodAct_ReturnValueKey = "(ReturnValue)";
    }
}
