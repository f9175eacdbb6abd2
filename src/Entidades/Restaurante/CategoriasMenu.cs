/*
 * Holds a menu category name plus a nullable ImprimirEnPedido flag.
 */
namespace Entidades.Restaurante
{
    public class CategoriasMenu
    {
        public string CategoriaMenu { get; set; }
        public bool? ImprimirEnPedido { get; set; }
    }
}
