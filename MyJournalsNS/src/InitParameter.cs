/*
 * Holds a process-wide flag that Main sets for the EditMode argument.
 */
using SharedUtilities;

namespace MyJournalsNS
{
    public static class InitParameter
    {
        public static bool editMode=false;
    }
}
