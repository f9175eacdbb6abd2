namespace Entidades
{
    public class Caby
    {
    }
}
