/*
 * Declares how an asynchronous SQLite connection is obtained for a given archivo.
 */
using SQLite;

namespace PrineTor
{
    public interface ISQLite
    {
        SQLiteAsyncConnection GetConnection(string archivo);
    }
}
