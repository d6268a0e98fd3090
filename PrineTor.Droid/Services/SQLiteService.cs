using System.IO;
using SQLite;

namespace PrineTor.Droid.Services
{
    public class SQLiteService : ISQLite
    {
        public SQLiteAsyncConnection GetConnection(string archivo)
        {
            return new SQLiteAsyncConnection(Path.Combine(Folders.Files, archivo));
        }
    }
}
