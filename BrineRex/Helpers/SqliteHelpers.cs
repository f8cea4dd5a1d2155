using BrineRex.Models;

namespace BrineRex.Helpers
{
    /// <summary>
    /// One shared local database for the code that does not open its own PrinozoDatabase.
    /// </summary>
    public static class SqliteHelpers
    {
        public static PrinozoDatabase sqliteDatabase = new PrinozoDatabase();
    }
}
