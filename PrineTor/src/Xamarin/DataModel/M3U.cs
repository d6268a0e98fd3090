namespace Xamarin.DataModel
{
    /// <summary>
    /// Emisora leida de una lista W3U.
    /// </summary>
    public class M3U
    {
        private string categoria;
        private string titulo;
        private string url;

        public void setCategoria(string categoria)
        {
            this.categoria = categoria;
        }

        public void setTitulo(string titulo)
        {
            this.titulo = titulo;
        }

        public string getCategoria()
        {
            return categoria;
        }

        public string getTitulo()
        {
            return titulo;
        }

        public void seturl(string url)
        {
            this.url = url;
        }

        public string getUrl()
        {
            return url;
        }
    }
}
