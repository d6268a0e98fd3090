using System.Collections.Generic;
using PrineTor.Resx;

namespace TV_Universal.DataModel
{
    /// <summary>
    /// Una pregunta de las FAQ con su respuesta.
    /// </summary>
    public class listafaqs
    {
        public string Pregunta { get; set; }
        public string Respuesta { get; set; }

        public static List<listafaqs> ListadoFAQS()
        {
            var lista = new List<listafaqs>();
            for (int i = 1; i <= 28; i++)
            {
                lista.Add(new listafaqs
                {
                    Pregunta = AppResources.ResourceManager.GetString("pregunta" + i, AppResources.Culture),
                    Respuesta = AppResources.ResourceManager.GetString("respuesta" + i, AppResources.Culture)
                });
            }
            return lista;
        }
    }
}
