namespace GARMEREL.Lib.SmartX.Intf.Parameters
{
    /// <summary>
    /// Descrição de um evento SmartX.
    /// </summary>
    public class SXEventDescriptorPar
    {
        /// <summary>
        /// Nome do evento.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Descrição do evento.
        /// </summary>
        public string Description { get; set; }
    }
}
