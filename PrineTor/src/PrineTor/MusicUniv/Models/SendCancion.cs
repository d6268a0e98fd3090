/*
 * Pairs a Cancion with a target Name, IP and Status string.
 */
using System;
using System.Net.Sockets;

namespace PrineTor.MusicUniv.Models
{
    public class SendCancion
    {

        public Cancion cancion { get; set; }
        public String Name { get; set; }
        public String IP { get; set; }
        public String Status { get; set; }
    }
}
