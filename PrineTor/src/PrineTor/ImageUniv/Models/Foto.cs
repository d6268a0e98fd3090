/*
 * Describes a photo row for a SQLite table, keyed by a string ID, with file, source, path, camera
 * and location details.
 */
using System;

using SQLite;

namespace PrineTor.ImageUniv.Models
{
    public class Foto
    {
        /// <summary>
        /// ID must be unique, so inserting a row with an existing ID fails.
        /// </summary>
        [PrimaryKey]
        public String ID { set; get; }
        /// <summary>
        /// MaxLength only sets the declared column size; SQLite does not enforce it.
        /// </summary>
        [MaxLength(2000)]
        public String NombreArchivo { set; get; }
        [MaxLength(1000)]
        public String Titulo { set; get; }
        [MaxLength(2000)]
        public String Origen { set; get; }
        public bool isLocal { set; get; }

        [MaxLength(2000)]
        public string Path { set; get; }

        public string CameraModel { set; get; }
        public string CameraManufacturer { set; get; }
        public long DateTaken { set; get; }
        public double Latitude { set; get; }
        public double Longitude { set; get; }
    }
}
