/*
 * Holds a remote entry's name, id, family and status strings; the constructor sets all four, and
 * the public setters let them change afterwards.
 */
using System;
using System.Net.Sockets;

namespace PrineTor.MusicUniv.Models
{
    public class MSRemoto
    {
        public MSRemoto(String id, String nombre, String familia, String estado)
        {
            Nombre = nombre;
            Id = id;
            Familia = familia;
            Estado = estado;
        }

        public String Nombre { get; set; }
        public String Id { get; set; }
        public String Familia { get; set; }
        public String Estado { get; set; }
    }
}
