/*
 * Account data: user id, email and name, update and expiry times as DateTimeOffset, and two extra
 * string fields.
 */
using System;

namespace PrineTor.MusicUniv.Models
{
    public class CuentaUsuario
    {
        public string UserId { get; set; }
        public string Email { get; set; }
        public string Nombre { get; set; }
        public DateTimeOffset FechaActualizacion { get; set; }
        public DateTimeOffset FechaExpiracion { get; set; }
        public string DatosExtra { get; set; }
        public string NombreExtra { get; set; }
    }
}
