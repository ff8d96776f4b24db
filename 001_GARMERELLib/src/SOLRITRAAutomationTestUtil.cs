namespace GARMEREL.Lib
{
    /// <summary>
    /// Contém métodos uteis para mudanças na lib do RMNet para nao levar em conta alguns requisitos quando estiver em modo de teste da automação.
    /// </summary>
    public static class SOLRITRAAutomationTestUtil
    {
        internal static bool IsAutomationTest { get; set; }
    }
}
