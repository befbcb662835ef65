/// <summary>
/// Ten destinations numbered 0 to 9 in order, from Explora at 0 to FaroJardinBotanico at 9.
/// </summary>
public enum TransportType
    {
        Explora,
        PiesDescalzos,
        SanVicente,
        CemSanPedro,
        JardinBotanico,
        Regional,
        BarrioResidencial,
        UniversidadDeAntioquia,
        FaroUdeA,
        FaroJardinBotanico
    }
