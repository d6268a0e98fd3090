using TV_Universal.DataModel;

namespace TV_Universal
{
    class gestionweb
    {
        public static gestionweb Instancia
        {
            get
            {
                if (inst == null)
                {
                    inst = new gestionweb();
                }
                return inst;
            }
        }
        private static gestionweb inst;

        string idweb = "";
        public void AjustarID(string id)    
        {
            idweb = id;
        }
        public string ID()
        {
            return idweb;
        }

        plugin pl;
        public async void reproducir(string url)
        {
            if (pl == null)
            {
                pl = new plugin();
            }
            await pl.liberar();
            int tipo = plugin.CanalEspecial(await pl.procesar(url), 0);

            if ((tipo == 2) || (tipo == 3) || (tipo == 1))
            {
                 Utilidades.enviarVideo(idweb, url);
            }
            else
            {
                Utilidades.ShowDialog(PrineTor.Resx.AppResources.noescompatible, "");
            }
        }
    }
}
