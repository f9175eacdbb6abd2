/*
 * Holds an issuer's identity, address ids, phone, e-mail, activity code and the user, password,
 * key bytes and pin kept for electronic invoicing, plus its list of activities.
 */
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class EmisorFacturaElectronica
    {
        public int? IdEmisorFacturaElectronica { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        public string NombreComercial { get; set; }
        public int? IdProvincia { get; set; }
        public int? IdCanton { get; set; }
        public int? IdDistrito { get; set; }
        public string OtrasSennas { get; set; }
        public int? Telefono { get; set; }
        public string CorreoElectronico { get; set; }
        public string CodigoActividad { get; set; }
        public string UsuarioATV { get; set; }
        public string Contrasenna { get; set; }
        /// <summary>
        /// Raw key file bytes; this class only stores them and neither reads nor checks their
        /// content.
        /// </summary>
        public byte[] LlaveCriptograficaATV { get; set; }
        public string Pin { get; set; }
        /// <summary>
        /// Starts empty, so activities can be added or read without a null check.
        /// </summary>
        public List<global::Entidades.Sistema.Actividad> ListaActividades { get; set; } = new List<global::Entidades.Sistema.Actividad>();
    }
}
