/*
 * Opens a new Npgsql connection per call from a named app.config connection string. It binds
 * positional values as p0, p1 … and then runs a statement, reads a scalar, fills a DataSet or maps
 * rows onto entities. Lista matches result columns to properties by name, ignoring case, and
 * converts values through Convertir; Primero keeps the first mapped row. Every helper disposes its
 * connection before returning.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using Npgsql;

namespace AccesoDatos
{
    /// <summary>
    /// Ayudante compartido de la capa de datos: abre la conexión del programa anfitrión, corre un comando
    /// con parámetros @p0, @p1 … y llena entidades por nombre de columna.
    /// </summary>
    public static class Sql
    {
        /// <summary>
        /// The caller owns the open connection and must dispose it. If the name is not configured,
        /// the ConnectionStrings lookup yields null and reading its ConnectionString throws.
        /// </summary>
        public static NpgsqlConnection Abrir(string conexion = "PuntoVenta")
        {
            var cn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings[conexion].ConnectionString);
            cn.Open();
            return cn;
        }

        static NpgsqlCommand Comando(NpgsqlConnection cn, string sql, object[] valores)
        {
            var cmd = new NpgsqlCommand(sql, cn);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, valores[i] ?? DBNull.Value);
            return cmd;
        }

        public static int Ejecutar(string sql, params object[] valores)
        {
            using (var cn = Abrir())
            using (var cmd = Comando(cn, sql, valores))
                return cmd.ExecuteNonQuery();
        }

        public static object Escalar(string sql, params object[] valores)
        {
            return EscalarEn("PuntoVenta", sql, valores);
        }

        public static object EscalarEn(string conexion, string sql, params object[] valores)
        {
            using (var cn = Abrir(conexion))
            using (var cmd = Comando(cn, sql, valores))
            {
                var valor = cmd.ExecuteScalar();
                // ExecuteScalar gives null when there is no row and DBNull for a NULL value; both
                // reach the caller as null.
                return valor == DBNull.Value ? null : valor;
            }
        }

        public static DataSet DataSet(string sql, params object[] valores)
        {
            using (var cn = Abrir())
            using (var cmd = Comando(cn, sql, valores))
            {
                var ds = new DataSet();
                new NpgsqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static List<T> Lista<T>(string sql, params object[] valores) where T : new()
        {
            var lista = new List<T>();
            using (var cn = Abrir())
            using (var cmd = Comando(cn, sql, valores))
            using (var lector = cmd.ExecuteReader())
            {
                var propiedades = new PropertyInfo[lector.FieldCount];
                // Properties are looked up once per column, not per row. A column with no matching
                // property stays null here and is skipped.
                for (int i = 0; i < lector.FieldCount; i++)
                    propiedades[i] = typeof(T).GetProperty(lector.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                while (lector.Read())
                {
                    var entidad = new T();
                    for (int i = 0; i < lector.FieldCount; i++)
                        if (propiedades[i] != null && propiedades[i].CanWrite && !lector.IsDBNull(i))
                            propiedades[i].SetValue(entidad, Convertir(lector.GetValue(i), propiedades[i].PropertyType));
                    lista.Add(entidad);
                }
            }
            return lista;
        }

        public static T Primero<T>(string sql, params object[] valores) where T : class, new()
        {
            var lista = Lista<T>(sql, valores);
            // All rows are read and mapped before the first one is taken; an empty result gives
            // null.
            return lista.Count > 0 ? lista[0] : null;
        }

        public static object Convertir(object valor, Type tipo)
        {
            // Nullable targets convert to their underlying type. An integer column read into int?
            // passes through unchanged, a bigint count into an int goes through ChangeType, and an
            // integer into an enum property goes through Enum.ToObject.
            var destino = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (valor == null || destino.IsInstanceOfType(valor)) return valor;
            if (destino.IsEnum) return Enum.ToObject(destino, valor);
            return Convert.ChangeType(valor, destino, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
