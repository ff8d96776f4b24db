namespace GARMEREL.Lib
{
    /// <summary>
    /// Evento de IRMSCustomFormJobDialog: o usuário selecionou um valor customizado no diálogo do job.
    /// </summary>
    /// <param name="sender">O diálogo do job.</param>
    /// <param name="value">O valor selecionado.</param>
    public delegate void SelectedCustomValue(object sender, object value);
}
