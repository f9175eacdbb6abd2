/*
 * Holds database chores that belong to no single entity: computing the next number for a column,
 * updating a field from SQL fragments, backing up with pg_dump, running VACUUM ANALYZE and listing
 * databases. The numbering and update methods place the caller's table, column and condition text
 * directly into the SQL. RespaldarBD takes host, port, user, password and database from the
 * PuntoVenta connection string.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Npgsql;

namespace AccesoDatos
{
    public class UtilidadesAccesoDatos
    {
        /// <summary>MAX(campo)+1 de las filas de tabla que cumplen where; 1 si no hay ninguna.</summary>
        public int ObtenerValorMaximo(string tabla, string campo, string where)
        {
            // If the matching rows hold 4 and 7, the result is 8.
            return Convert.ToInt32(Sql.Escalar("select coalesce(max(" + campo + "), 0) + 1 from " + tabla + " where " + where));
        }

        public int ObtenerValorMaximoNube(string tabla, string campo, string where)
        {
            // Same computation against the connection string named Nube.
            return Convert.ToInt32(Sql.EscalarEn("Nube", "select coalesce(max(" + campo + "), 0) + 1 from " + tabla + " where " + where));
        }

        /// <summary>UPDATE tabla SET campo WHERE where; devuelve las filas cambiadas.</summary>
        public int ActualizarCampo(string tabla, string campo, string where)
        {
            // campo is the whole SET body, column and value together, for example "estado = '02'".
            return Sql.Ejecutar("update " + tabla + " set " + campo + " where " + where);
        }

        /// <summary>Respaldo de la base "PuntoVenta" con pg_dump (formato propio de pg_restore) en la carpeta unidad; 1 si sale bien.</summary>
        public int RespaldarBD(string unidad)
        {
            var datos = new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["PuntoVenta"].ConnectionString);
            Directory.CreateDirectory(unidad);
            // The name is the database name plus the local time to the second.
            string archivo = Path.Combine(unidad, datos.Database + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".backup");
            // -w makes pg_dump fail rather than prompt for a password, and -F c writes the custom
            // archive pg_restore reads. -h and -U are added only when the connection string sets
            // them.
            var inicio = new ProcessStartInfo("pg_dump", "-w -F c -f \"" + archivo + "\" -p " + datos.Port
                + (string.IsNullOrEmpty(datos.Host) ? "" : " -h \"" + datos.Host + "\"")
                + (string.IsNullOrEmpty(datos.Username) ? "" : " -U \"" + datos.Username + "\"") + " \"" + datos.Database + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            // The password reaches only the child process, through PGPASSWORD, since -w rules out
            // a prompt.
            if (datos.Password != null) inicio.EnvironmentVariables["PGPASSWORD"] = datos.Password;
            using (var proceso = Process.Start(inicio))
            {
                // stderr is read to the end before WaitForExit so a full pipe cannot block the
                // child while this process waits.
                string error = proceso.StandardError.ReadToEnd();
                proceso.WaitForExit();
                if (proceso.ExitCode != 0) throw new Exception("pg_dump: " + error);
            }
            return 1;
        }

        public void RespaldarBDNuevo()
        {
            RespaldarBD(@"C:\MIRILIX_System\Respaldos");
        }

        /// <summary>Mantenimiento de la base: VACUUM ANALYZE; numero es el objetivo de estadísticas (default_statistics_target, 1-10000; 100 el de PostgreSQL).</summary>
        public void Correr(int? numero)
        {
            using (var cn = Sql.Abrir())
            {
                // SET lasts only for this session, which is why VACUUM ANALYZE runs on the same
                // connection.
                if (numero.HasValue)
                    using (var cmd = new NpgsqlCommand("set default_statistics_target = " + numero.Value, cn)) cmd.ExecuteNonQuery();
                using (var cmd = new NpgsqlCommand("vacuum analyze", cn)) cmd.ExecuteNonQuery();
            }
        }

        public List<string> ObtenerNombresDB()
        {
            // Template databases are left out and names come back sorted.
            return Sql.DataSet("select datname from pg_database where not datistemplate order by datname").Tables[0].Rows
                .Cast<DataRow>().Select(r => (string)r[0]).ToList();
        }
    }
}
