/*
 * Stores the music library in a local SQLite database reached through one shared instance, with
 * add, list, remove and update methods for songs, folders, OneDrive folders, playlists and
 * playlist entries. The connection is fetched lazily from a platform service and kept in a field.
 * Every add and list method creates its table first so it works on a fresh database, while remove
 * and update methods assume the table exists. Playlist entries link a playlist ID to a song ID
 * with a position, and reading a playlist for playback turns those entries back into songs in
 * position order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using PrineTor.MusicUniv.Models;
using Xamarin.Forms;

namespace PrineTor.MusicUniv.Services
{
    internal class BBDD
    {

        /// <summary>
        /// Single shared instance, created on the first read of Instance.
        /// </summary>
        private static BBDD item;
                
        /// <summary>
        /// Connection cached by getSQL; null until a lookup succeeds.
        /// </summary>
        private SQLiteAsyncConnection db;

        public static BBDD Instance
        {
            get
            {
                
                if (item == null)
                {
                    item = new BBDD();
                }
                return item;
            }
        }


        /// <summary>
        /// Returns the cached connection, opening it on first use through the platform's ISQLite
        /// implementation with the file name "musica.bbdd". If the lookup throws, the exception is
        /// swallowed, db stays null, null is returned, and the next call tries again.
        /// </summary>
        private SQLiteAsyncConnection getSQL()
        {
            if (db == null)
            {
                try
                {
                    db = DependencyService.Get<ISQLite>().GetConnection("musica.bbdd");
                }
                catch (Exception ex)
                {
                }
            }

            return db;
        }


        #region Canciones


        public async Task addNuevasCanciones(List<Cancion> canciones)
        {
            var db = getSQL();
            await db.CreateTableAsync<Cancion>().ConfigureAwait(false);
            // The "OR REPLACE" clause makes a song whose primary key is already stored overwrite
            // that row, and true runs the whole batch in one transaction.
            await db.InsertAllAsync(canciones, "OR REPLACE", true).ConfigureAwait(false);
        }


        public async Task<List<Cancion>> getListarCanciones()
        {
            var db = getSQL();
            await db.CreateTableAsync<Cancion>().ConfigureAwait(false);
            return await db.Table<Cancion>().ToListAsync().ConfigureAwait(false);
        }


        /// <summary>
        /// Unlike the add and list methods, this does not create the table first.
        /// </summary>
        public async Task RemoveCancion(Cancion item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task UpdateCancion(Cancion item)
        {
            await getSQL().UpdateAsync(item).ConfigureAwait(false);
        }


        /// <summary>
        /// Joins the strings with commas and no trailing separator, e.g. ["a","b","c"] gives
        /// "a,b,c" and an empty list gives an empty string.
        /// </summary>
        public string List2String(List<string> ls)
        {
            string s = "";
            for (int i=0;i< ls.Count;i++)
            {
                s += ls[i];
                if ((i + 1) < ls.Count) s += ",";
            }

            return s;
        }

        /// <summary>
        /// Reverses List2String by splitting on commas; an empty string yields a list with one
        /// empty element rather than an empty list, and an item that held a comma comes back as two
        /// items.
        /// </summary>
        public List<string> String2List(string s)
        {
            string[] ls = s.Split(',');
            List<string> lista = new List<string>();

            foreach(var a in ls)
            {
                lista.Add(a);
            }

            return lista;
        }

        #endregion



        #region Carpetas

        public async Task addNuevasCarpetas(Carpetas canciones)
        {
            var db = getSQL();
            await db.CreateTableAsync<Carpetas>().ConfigureAwait(false);
            // Insert-or-replace, so saving a folder whose key is already stored overwrites it
            // instead of adding a second row.
            await db.InsertOrReplaceAsync(canciones).ConfigureAwait(false);
        }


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
        #endregion

        #region CarpetasOneDrive

        /// <summary>
        /// Same insert-or-replace rule as the Carpetas methods.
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
        #endregion




        #region Listas

        //Lista De Reproduccion
        public async Task addNuevoListaReproduccion(Lista canciones)
        {
            var db = getSQL();
            await db.CreateTableAsync<Lista>().ConfigureAwait(false);
            // Plain insert, unlike the folder methods, so a list whose primary key already exists
            // is not overwritten.
            await db.InsertAsync(canciones).ConfigureAwait(false);

        }


        public async Task<List<Lista>> getListarListaReproduccion()
        {
            var db = getSQL();
            await db.CreateTableAsync<Lista>().ConfigureAwait(false);
            return await db.Table<Lista>().ToListAsync().ConfigureAwait(false);
        }


        public async Task RemoveListaReproduccion(Lista item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task UpdateListaReproduccion(Lista item)
        {
            await getSQL().UpdateAsync(item).ConfigureAwait(false);
        }



        #endregion


        #region ItemLista



        public async Task RemoveItemListaReproduccion(ItemLista item)
        {
            await getSQL().DeleteAsync(item).ConfigureAwait(false);
        }

        public async Task RemoveItemListaReproduccion(string id)
        {
            var db = getSQL();
            // FirstAsync fails when no entry has this ID, so the delete only runs for an existing
            // entry; the table is not created here.
            var res = await db.Table<ItemLista>().Where(x => x.ID.Equals(id)).FirstAsync();
            await db.DeleteAsync(res).ConfigureAwait(false);
        }




        public async Task UpdateItemListaReproduccion(List<ItemLista> lista)
        {
            // All entries are updated inside one transaction.
            await getSQL().UpdateAllAsync(lista, true).ConfigureAwait(false);
        }

        public async Task<List<ItemLista>> getListarItemListaReproduccion(Lista ll)
        {
            var db = getSQL();
            await db.CreateTableAsync<ItemLista>().ConfigureAwait(false);
            // Entries come back in table order; the string overload below sorts them by
            // IDPosicion.
            return await db.Table<ItemLista>().Where(x => x.IDLista.Equals(ll.ID)).ToListAsync().ConfigureAwait(false);
        }

        public async Task<List<ItemLista>> getListarItemListaReproduccion(string id)
        {
            var db = getSQL();
            await db.CreateTableAsync<ItemLista>().ConfigureAwait(false);
            
            return await db.Table<ItemLista>().Where(x => x.IDLista.Equals(id)).OrderBy(x=> x.IDPosicion).ToListAsync().ConfigureAwait(false);
        }

        public async Task addListarItemListaReproduccion(Lista ll, Cancion can)
        {
            var db = getSQL();
            await db.CreateTableAsync<ItemLista>().ConfigureAwait(false);

            // The song is added only if this list does not already hold it, so adding it a second
            // time does nothing.
            var res = await db.Table<ItemLista>().Where(x => x.IDLista.Equals(ll.ID) && x.IDCancion.Equals(can.ID)).ToListAsync().ConfigureAwait(false);

            if (res.Count == 0)
            {

                var cancion = await db.Table<ItemLista>().Where(x => x.IDLista.Equals(ll.ID)).ToListAsync().ConfigureAwait(false);

                // The entry ID is the list ID followed by the song ID, and the position is one
                // past the current entry count: a list with 3 entries gives the new one IDPosicion
                // 4.
                var ob = new ItemLista() { IDLista=ll.ID, ID=ll.ID+ can.ID, IDCancion = can.ID, IDPosicion = cancion.Count + 1};
                await db.InsertAsync(ob).ConfigureAwait(false);
            }
        }


        public async Task addListaReproduccion(Lista ll, List<ItemLista> llcan)
        {
            var db = getSQL();
            await db.CreateTableAsync<Lista>().ConfigureAwait(false);
            await db.CreateTableAsync<ItemLista>().ConfigureAwait(false);
            // The list row is inserted first on its own; the entries then go in as a single
            // transaction.
            await db.InsertAsync(ll).ConfigureAwait(false);
            await db.InsertAllAsync(llcan, true).ConfigureAwait(false);

        }


        public async Task<List<Cancion>> getListaReproducirCanciones(string id)
        {
            var db = getSQL();
            await db.CreateTableAsync<ItemLista>().ConfigureAwait(false);
            var lstCanciones = await db.Table<ItemLista>().Where(x=>x.IDLista.Equals(id)).OrderBy(x=>x.IDPosicion).ToListAsync().ConfigureAwait(false);
            List<Cancion> lista = new List<Cancion>();

            foreach (var a in lstCanciones)
            {
                // One lookup per entry; entries whose song is not found are skipped, so the result
                // can be shorter than the entry list but keeps position order.
                Cancion cancion = await getCancion(a.IDCancion);
                if (cancion != null)
                {
                    lista.Add(cancion);
                }
            }
            return lista;
        }

        public async Task<Cancion> getCancion(string id)
        {
            var db = getSQL();
            await db.CreateTableAsync<Cancion>().ConfigureAwait(false);
            var res = await db.Table<Cancion>().Where(x => x.ID.Equals(id)).ToListAsync().ConfigureAwait(false);
            // null when no song has this ID.
            return res.FirstOrDefault();
        }        
        #endregion
    }
}
