namespace Entidades
{
    public class Cabys
    {
    }
}
