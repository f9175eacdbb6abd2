/*
 * Gives each entity type generic row access by building SQL at run time from the PostgreSQL schema
 * and running it through Sql. The first call that needs columns runs LeerEsquema, which caches the
 * table's column types and primary key. Each public method builds its statement from that cache
 * and numbers parameters @p0, @p1 … in the same order as the value array it passes. Valor converts
 * each property value before it is bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AccesoDatos
{
    /// <summary>
    /// Existe/Insertar/Modificar/Eliminar/Obtener/ObtenerTodos/Consultar sobre la tabla que lleva el nombre de la entidad.
    /// Las columnas y la llave primaria se leen del esquema; las propiedades sin columna se ignoran.
    /// Consultar filtra por cada propiedad anulable o de referencia que no es nula.
    /// </summary>
    public class AccesoDatosBase<T> where T : class, new()
    {
        /// <summary>
        /// Static fields of a generic class are separate for each T, so every entity keeps its own
        /// cache. It stays null until LeerEsquema runs. Each entry pairs a property with its
        /// column's information_schema data type.
        /// </summary>
        static List<KeyValuePair<PropertyInfo, string>> columnas;
        /// <summary>
        /// Key properties in the constraint's ordinal order; empty when the table has no primary
        /// key.
        /// </summary>
        static List<PropertyInfo> llave;

        protected static string Tabla { get { return typeof(T).Name.ToLower(); } }

        static void LeerEsquema()
        {
            // Only the first call queries the schema, so changes to the table are not seen until
            // the process restarts.
            if (columnas != null) return;
            var tipos = new Dictionary<string, string>();
            var llaves = new List<string>();
            using (var cn = Sql.Abrir())
            {
                using (var cmd = new Npgsql.NpgsqlCommand("select column_name, data_type from information_schema.columns where table_schema = current_schema() and table_name = @p0", cn))
                {
                    cmd.Parameters.AddWithValue("p0", Tabla);
                    using (var lector = cmd.ExecuteReader())
                        while (lector.Read()) tipos[lector.GetString(0)] = lector.GetString(1);
                }
                using (var cmd = new Npgsql.NpgsqlCommand("select k.column_name from information_schema.table_constraints t join information_schema.key_column_usage k on k.constraint_name = t.constraint_name and k.table_schema = t.table_schema where t.table_schema = current_schema() and t.table_name = @p0 and t.constraint_type = 'PRIMARY KEY' order by k.ordinal_position", cn))
                {
                    cmd.Parameters.AddWithValue("p0", Tabla);
                    using (var lector = cmd.ExecuteReader())
                        while (lector.Read()) llaves.Add(lector.GetString(0));
                }
            }
            // Only properties with both a getter and a setter can become columns.
            var propiedades = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
            // Each key column must match a property by lowercased name; if none does, First throws
            // InvalidOperationException.
            llave = llaves.Select(c => propiedades.First(p => p.Name.ToLower() == c)).ToList();
            // Properties without a same-named column are dropped. The rest keep reflection order,
            // which is the parameter order Insertar and Modificar use.
            columnas = propiedades.Where(p => tipos.ContainsKey(p.Name.ToLower()))
                .Select(p => new KeyValuePair<PropertyInfo, string>(p, tipos[p.Name.ToLower()])).ToList();
        }

        static object Valor(KeyValuePair<PropertyInfo, string> columna, T entidad)
        {
            var valor = columna.Key.GetValue(entidad);
            // A bool bound to an integer or smallint column becomes 1 or 0, so Estado = true is
            // stored as 1. Any other value is bound unchanged.
            if (valor is bool && (columna.Value == "integer" || columna.Value == "smallint")) return (bool)valor ? 1 : 0;
            return valor;
        }

        static string Donde(List<KeyValuePair<PropertyInfo, string>> filtro, List<object> valores)
        {
            if (filtro.Count == 0) return "";
            // Numbering continues after the values already collected. In Modificar with three
            // non-key columns bound as @p0..@p2, the single key column gets @p3, so the caller
            // must append key values after the others.
            return " where " + string.Join(" and ", filtro.Select(c => c.Key.Name + " = @p" + (valores.Count + filtro.IndexOf(c))));
        }

        static List<KeyValuePair<PropertyInfo, string>> ColumnasLlave()
        {
            LeerEsquema();
            return columnas.Where(c => llave.Contains(c.Key)).ToList();
        }

        static string Orden()
        {
            return llave.Count == 0 ? "" : " order by " + string.Join(", ", llave.Select(p => p.Name));
        }

        public bool Existe(T entidad)
        {
            return Obtener(entidad) != null;
        }

        public int Insertar(T entidad)
        {
            LeerEsquema();
            // Every mapped column is written, key included, so the entity must already carry its
            // key value.
            return Sql.Ejecutar("insert into " + Tabla + " (" + string.Join(", ", columnas.Select(c => c.Key.Name)) + ") values ("
                + string.Join(", ", columnas.Select((c, i) => "@p" + i)) + ")", columnas.Select(c => Valor(c, entidad)).ToArray());
        }

        public int Modificar(T entidad)
        {
            var claves = ColumnasLlave();
            var resto = columnas.Except(claves).ToList();
            var valores = resto.Select(c => Valor(c, entidad)).ToList();
            // Donde is built before the key values are appended, so its numbering counts only the
            // SET values.
            var sql = "update " + Tabla + " set " + string.Join(", ", resto.Select((c, i) => c.Key.Name + " = @p" + i)) + Donde(claves, valores);
            valores.AddRange(claves.Select(c => Valor(c, entidad)));
            return Sql.Ejecutar(sql, valores.ToArray());
        }

        public int Eliminar(T entidad)
        {
            var claves = ColumnasLlave();
            return Sql.Ejecutar("delete from " + Tabla + Donde(claves, new List<object>()), claves.Select(c => Valor(c, entidad)).ToArray());
        }

        public T Obtener(T entidad)
        {
            var claves = ColumnasLlave();
            return Sql.Primero<T>("select * from " + Tabla + Donde(claves, new List<object>()), claves.Select(c => Valor(c, entidad)).ToArray());
        }

        public List<T> ObtenerTodos()
        {
            LeerEsquema();
            return Sql.Lista<T>("select * from " + Tabla + Orden());
        }

        public List<T> Consultar(T entidad)
        {
            LeerEsquema();
            // A column filters only when its property is a reference or Nullable type holding a
            // value. A plain int or bool property never filters, even when set.
            var filtro = columnas.Where(c => (!c.Key.PropertyType.IsValueType || Nullable.GetUnderlyingType(c.Key.PropertyType) != null)
                && c.Key.GetValue(entidad) != null).ToList();
            return Sql.Lista<T>("select * from " + Tabla + Donde(filtro, new List<object>()) + Orden(), filtro.Select(c => Valor(c, entidad)).ToArray());
        }
    }
}
