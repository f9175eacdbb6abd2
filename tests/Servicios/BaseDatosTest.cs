using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using Npgsql;
using Xunit;

namespace PuntoVenta.Tests
{
    public class BaseDatosTest
    {
        readonly UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();

        // Las instrucciones SQL que pg_restore saca de un respaldo
        static string Restaurar(string archivo)
        {
            // "-f -" makes pg_restore write the SQL script to standard output, so pg_restore must
            // be on the PATH and the backup is never restored into a database.
            var inicio = new ProcessStartInfo("pg_restore", "-f - \"" + archivo + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            // Reading standard output to the end is what waits for the process; the text must be
            // read before the process is disposed.
            using (var proceso = Process.Start(inicio))
                return proceso.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// The database name of an App.config connection string, for comparison with the names the
        /// server lists.
        /// </summary>
        static string Base(string conexion) => new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[conexion].ConnectionString).Database;

        [Fact]
        public void RespaldaLaBaseEnLaCarpetaYEnLaDelPrograma()
        {
            var parametros = new ParametroLogicaNegocio();
            // The Guid in Valor makes this row's text unique, so finding it in a dump proves the
            // backup was taken after the insert.
            var fila = new Parametro { IdParametro = utilidades.ObtenerValorMaximo("parametro", "idparametro", "1 = 1"), Valor = "respaldo " + Guid.NewGuid() };
            string carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), programa = @"C:\MIRILIX_System\Respaldos";
            // Existing files are recorded so the one RespaldarBDNuevo adds can be isolated with
            // Except; Single fails if it adds none or several.
            var previos = Directory.Exists(programa) ? Directory.GetFiles(programa) : new string[0];
            parametros.Insertar(fila);
            try
            {
                // The temporary folder is new, so it must hold exactly one file, the backup.
                Assert.Equal(1, utilidades.RespaldarBD(carpeta));
                Assert.Contains(fila.Valor, Restaurar(Directory.GetFiles(carpeta).Single()));
                utilidades.RespaldarBDNuevo();
                string nuevo = Directory.GetFiles(programa).Except(previos).Single();
                Assert.Contains(fila.Valor, Restaurar(nuevo));
                // Only the file this test created is deleted; earlier backups stay.
                File.Delete(nuevo);
            }
            finally
            {
                // Runs even when an assertion fails, so the inserted row never stays behind.
                parametros.Eliminar(fila);
                if (Directory.Exists(carpeta)) Directory.Delete(carpeta, true);
            }
        }

        [Fact]
        public void CorrerAnalizaLasTablas()
        {
            // last_analyze is null until the table is first analyzed; MinValue lets that first run
            // still compare greater.
            Func<DateTime> analizada = () => (DateTime?)Sql.Escalar("select last_analyze from pg_stat_user_tables where relname = 'parametro'") ?? DateTime.MinValue;
            DateTime antes = analizada();
            utilidades.Correr(10);
            Assert.True(analizada() > antes);
        }

        [Fact]
        public void ListaLasBasesYLeeElMaximoDeLaNube()
        {
            var nombres = utilidades.ObtenerNombresDB();
            Assert.Contains(Base("PuntoVenta"), nombres);
            Assert.Contains(Base("Nube"), nombres);

            // Una fila solo en la Nube, por encima de las dos bases
            int id = Math.Max(utilidades.ObtenerValorMaximo("parametro", "idparametro", "1 = 1"), utilidades.ObtenerValorMaximoNube("parametro", "idparametro", "1 = 1")) + 10;
            Sql.EscalarEn("Nube", "insert into parametro (idparametro, valor) values (@p0, 'nube')", id);
            try
            {
                // The maximum functions return the next free id, not the stored maximum: a stored
                // 57 gives 58.
                Assert.Equal(id + 1, utilidades.ObtenerValorMaximoNube("parametro", "idparametro", "1 = 1"));
                // The local maximum stays below id, showing each function reads only its own
                // database.
                Assert.True(utilidades.ObtenerValorMaximo("parametro", "idparametro", "1 = 1") < id);
            }
            finally
            {
                Sql.EscalarEn("Nube", "delete from parametro where idparametro = @p0", id);
            }
        }
    }
}
