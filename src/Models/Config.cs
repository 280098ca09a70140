/*
 * Row model with an auto-incremented integer key and a date-time value.
 */
using System;

namespace AppMapDFv2.Models
{
    public class Config
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement] public int _nID { get; set; }
        public DateTime _nFechaInicioApp { get; set; }
    }
}
