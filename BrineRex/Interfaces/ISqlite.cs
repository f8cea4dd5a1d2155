using SQLite;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Opens the app's local SQLite database.
    /// </summary>
    public interface ISqlite
    {
        SQLiteConnection GetConnection();
    }
}
