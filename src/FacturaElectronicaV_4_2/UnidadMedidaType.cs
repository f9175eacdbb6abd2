namespace FacturaElectronicaV_4_2
{
    // Las unidades del esquema 4.2 que son nombres válidos (Enum.Parse recibe el texto de la unidad)
    public enum UnidadMedidaType
    {
        Sp, m, kg, s, A, K, mol, cd, rad, sr, Hz, N, Pa, J, W, C, V, F, S, Wb, T, H, lm, lx, Bq, Gy, Sv, kat,
        min, h, d, L, t, Np, B, eV, u, ua, Unid, Gal, g, Km, ln, cm, mL, mm, Oz, Otros
    }
}
