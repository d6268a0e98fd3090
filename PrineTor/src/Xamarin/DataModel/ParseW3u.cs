/*
 * Flattens a nested JSON channel directory into a list of M3U entries. readAll takes the root
 * "name" as the starting category and passes "groups" to readGroups, which recurses through nested
 * "groups" and "stations" arrays, handing the nearest enclosing name down as the category. Leaves
 * whose URL passes checkServer are appended to the shared list, with a title and image pair kept
 * in lisStri; repeated readAll calls on one instance keep adding to the same lists that getLista
 * returns.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.DataModel
{
    class ParseW3u
    {
        List<M3U> list = new List<M3U>();
        List<string[]> lisStri = new List<string[]>();

        public void readAll(Newtonsoft.Json.Linq.JObject json)
        {
            try
            {
                // A missing "name" or "groups" throws and is swallowed, leaving the lists
                // unchanged.
                string category = json["name"].ToString();
                Newtonsoft.Json.Linq.JToken token = json["groups"];
                readGroups(token,category);
             }
            catch (Exception ex)
            {

            }
        }

        private void readGroups(Newtonsoft.Json.Linq.JToken json, string cat)
        {
            foreach (Newtonsoft.Json.Linq.JToken stat in json)
            {
                // Each item has its own try, so a malformed item is skipped without stopping its
                // siblings.
                try
                {
                    if (stat["groups"] == null)
                    {

                        // An item with neither "groups" nor "stations" is a playable leaf;
                        // "groups" is checked first, so an item having both descends only into
                        // "groups".
                        if (stat["stations"] == null)
                        {
                            M3U m3u = new M3U();
                            // Strips | ' ´ # and / from category and title, so "News/Live" becomes
                            // "NewsLive".
                            m3u.setCategoria(cat.ToString().Replace("|", "").Replace("'", "").Replace("´", "").Replace("#", "").Replace("/", ""));
                            m3u.setTitulo(stat["name"].ToString().Replace("|", "").Replace("'", "").Replace("´", "").Replace("#", "").Replace("/", ""));
                            m3u.seturl(stat["url"].ToString());
                            if (checkServer(m3u.getUrl()))
                            {
                                // A missing image gives null in the pair.
                                lisStri.Add(new string[] { m3u.getTitulo(), stat["image"]?.ToString() });
                                list.Add(m3u);
                            }

                        }
                        else
                        {
                            string category = stat["name"].ToString();
                            readGroups(stat["stations"], category);
                        }
                    }
                    else
                    {
                        string category = stat["name"].ToString();
                        readGroups(stat["groups"], category);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public List<M3U> getLista()
        {
            return list;
        }

        public bool checkServer(string url)
        {
            try
            {


                // A null, relative or malformed URL makes the Uri constructor throw, which is
                // reported as false.
                Uri uri = new Uri(url);
                if (uri.Host.Contains("dailymotion") || uri.Host.Equals("streamplay") || uri.Host.Contains("streamin.to") || uri.Host.Contains("flashx.tv")
              || uri.Host.Contains("nowvideo.sx")
              || uri.Host.Contains("streamcloud.eu")
              || uri.Host.Contains("powvideo.net")
              || uri.Host.Contains("diskokosmiko.mx")
              || uri.Host.Contains("streamplay.to")
              || uri.Host.Contains("gamovideo.com")
              || uri.Host.Contains("openload.co")
              || uri.Host.Contains("spruto.tv")
              || uri.Host.Contains("nowvideo")
              || uri.Host.Contains("copiapop.com")
              || uri.Host.Contains("vk.com")
              || uri.Host.Contains("openload.co")
              || uri.Host.Contains("vidspot.com")
              || uri.Host.Contains("ponlatv.com")
              || uri.Host.Contains("ponlatv.net")
              )
                {

                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex){

                return false;
            }
        }

    }
}
