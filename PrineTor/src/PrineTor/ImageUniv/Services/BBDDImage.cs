/*
 * Stores photos, local folder entries and OneDrive folder entries in a SQLite database named
 * images.bbdd, through one shared instance reached via Instance. Every data method goes through
 * getSQL, which opens the connection on first use and keeps it in db for later calls. Tables are
 * created on demand. Some methods call CreateTableAsync before each query. Others try the
 * operation first and create the table only after it throws, then retry once. List2String and
 * String2List convert between a list and a comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TV_Universal;
using Xamarin.Forms;
using PrineTor.ImageUniv.Models;
using PrineTor.MusicUniv.Models;

namespace PrineTor.ImageUniv.Services
{
    class BBDDImage
    {
        /// <summary>
        /// Shared instance, created on the first read of Instance and returned on every later read.
        /// </summary>
        static BBDDImage item;
        public BBDDImage() { }
        SQLite.SQLiteAsyncConnection db;
        public static BBDDImage Instance
        {
            get
            {
                if (item == null)
                {
                    item = new BBDDImage();
                }
                return item;
            }
        }

        /// <summary>
        /// Asks the platform ISQLite service for a connection only while db is still null; if that
        /// request throws, db stays null and the next call tries again.
        /// </summary>
        private SQLite.SQLiteAsyncConnection getSQL()
        {
            if (db == null)
            {
                try
                {
                    db = DependencyService.Get<ISQLite>().GetConnection("images.bbdd");
                }
                catch (Exception e) { }
            }
            return db;
        }


        /// <summary>
        /// The OR REPLACE clause overwrites a row whose key is already stored instead of failing.
        /// If the first attempt throws, the Foto table is created and the list is inserted again
        /// inside a transaction, and any error in that retry is discarded. Being async void,
        /// callers cannot await it or see a failure.
        /// </summary>
        public async void addNuevasFotos(List<Foto> canciones)
        {
            try
            {
                await getSQL().InsertAllAsync(canciones, "OR REPLACE").ConfigureAwait(false);
            }
            catch (Exception e)
            {
                try
                {

                    await db.CreateTableAsync<Foto>().ConfigureAwait(false);
                    await db.InsertAllAsync(canciones, true).ConfigureAwait(false);
                }
                catch (Exception e1)
                {

                }
            }
        }
        /// <summary>
        /// When the read throws, the table is created and the read is repeated once, so a first run
        /// gets an empty list rather than an exception.
        /// </summary>
        public async Task<List<Foto>> getListarFotos()
        {
            try
            {
                return await getSQL().Table<Foto>().ToListAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var db = getSQL();
                await db.CreateTableAsync<Foto>().ConfigureAwait(false);
                return await db.Table<Foto>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task RemoveFoto(Foto item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task UpdateFoto(Foto item)
        {
            await getSQL().UpdateAsync(item).ConfigureAwait(false);
        }


        /// <summary>
        /// Adds a comma only between elements: ["a","b","c"] gives "a,b,c", and an empty list gives
        /// "".
        /// </summary>
        public string List2String(List<string> ls)
        {
            var tmp = "";
            for (int i = 0; i < ls.Count; i++)
            {
                tmp = tmp + ls[i];
                if ((i + 1) < ls.Count)
                {
                    tmp = tmp + ",";
                }
            }
            return tmp;
        }
        /// <summary>
        /// Splits on every comma: "a,b" gives ["a","b"], while "" gives a list holding one empty
        /// string. An element that contained a comma before List2String comes back as two elements.
        /// </summary>
        public List<string> String2List(string s)
        {
            var arr = s.Split(',');
            var ls = new List<string>();
            foreach (var item in arr)
            {
                ls.Add(item);
            }
            return ls;
        }

        /// <summary>
        /// Tries the insert first; if it throws, the Carpetas table is created and the insert runs
        /// once more, and an error in that second insert reaches the caller.
        /// </summary>
        public async Task addNuevasCarpetas(Carpetas canciones)
        {
            try
            {
                await getSQL().InsertAsync(canciones).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var db = getSQL();
                await db.CreateTableAsync<Carpetas>().ConfigureAwait(false);
                await db.InsertAsync(canciones).ConfigureAwait(false);

            }
        }
        /// <summary>
        /// Creating the table before every read makes an empty database return an empty list.
        /// </summary>
        public async Task<List<Carpetas>> getListarCarpetas()
        {
            var db = getSQL();
            await db.CreateTableAsync<Carpetas>().ConfigureAwait(false);
            return await db.Table<Carpetas>().ToListAsync().ConfigureAwait(false);
        }

        public async Task RemoveCarpetas(Carpetas item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task UpdateCarpetas(Carpetas item)
        {
            await getSQL().UpdateAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Insert-or-replace means saving a folder whose key is already stored overwrites that row.
        /// </summary>
        public async Task addNuevoOneDrive(CarpetasOneDrive canciones)
        {
            var db = getSQL();
            await db.CreateTableAsync<CarpetasOneDrive>().ConfigureAwait(false);
            await db.InsertOrReplaceAsync(canciones).ConfigureAwait(false);
        }
        public async Task<List<CarpetasOneDrive>> getListarOneDrive()
        {
            var db = getSQL();
            await db.CreateTableAsync<CarpetasOneDrive>().ConfigureAwait(false);
            return await db.Table<CarpetasOneDrive>().ToListAsync().ConfigureAwait(false);
        }

        public async Task RemoveOneDrive(CarpetasOneDrive item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task UpdateOneDrive(CarpetasOneDrive item)
        {
            await getSQL().UpdateAsync(item).ConfigureAwait(false);
        }

        // -- Obtener Foto
        public async Task<Foto> getFoto(String id)
        {
            var db = getSQL();
            await db.CreateTableAsync<Foto>().ConfigureAwait(false);
            // Takes the first row whose ID equals id; an unknown id yields null.
            var aa = await db.Table<Foto>().Where(x => x.ID.Equals(id)).ToListAsync().ConfigureAwait(false);
            return aa.FirstOrDefault();
        }

    }
}
