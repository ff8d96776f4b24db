using System.Windows.Forms;

namespace GARMEREL.Lib
{
    public interface IRMSCustomFormJobDialog
    {
        /// <summary>
        /// Id do Job que está em processamento. Esta propriedade deve ser usada apenas para exibição e não para filtros uma vez que o Job
        /// pode não ter salvo seus dados ainda.
        /// </summary>
        int JobId { get; }

        /// <summary>
        /// Parâmetros do processo
        /// </summary>
        SOLRITRAParamsProc Parametros { get; }

        void AddLogItem(string name, string content);

        /// <summary>
        /// Adiciona uma aba no Tab de Log, com ícone x e texto personalizado transmitido com o parâmetro tabPageCaption
        /// </summary>
        /// <param name="tabPageCaption">O texto com que a TabPage será preenchido</param>
        /// <param name="component">O componente que substituirá o conteúdo da tab</param>
        void AddNewLogTabWithComponent(string tabPageCaption, Control component);

        /// <summary>
        /// Adiciona uma aba no Tab de Informações (do lado esquerdo), com ícone x e texto personalizado transmitido com o parâmetro tabPageCaption
        /// </summary>
        /// <param name="tabPageCaption">O texto com que a TabPage será preenchido</param>
        /// <param name="component">O componente que substituirá o conteúdo da tab</param>
        void AddNewOwnerTabWithComponent(string tabPageCaption, Control component);

        event SelectedCustomValue OnSelectedCustomValue;

        void AddNewButtonIntoLogResult(Button button);

        void OverrideButtonNotepadFunction(string caption, System.EventHandler customEventHandler);
    }


}
