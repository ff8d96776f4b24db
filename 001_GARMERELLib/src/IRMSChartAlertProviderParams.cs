/*
 * Provider hooks that read and write alert parameters as a string and react to validation, saving
 * and deletion.
 */
namespace GARMEREL.Lib
{
    public interface IRMSChartAlertProviderParams
    {
        string GetParams(SOLRITRAChartAlertContext context);
        void SetParams(SOLRITRAChartAlertContext context, string param);
        bool ValidatingParams(out string message);
        void SavingData();
        void DeletingItem();
        void DeletingRange();
    }
}
