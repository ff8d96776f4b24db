/*
 * Holds plain data carriers for choosing an environment: form input parameters, the selection
 * result, parameters for running a chosen environment, a workflow server object and a context.
 * Most are simple property bags, and three of them default HasRequiredFields to true. The
 * exception is EnvironmentSelectionExecuteActionParameters, whose FromRMUpgrade and CloseIfSkip
 * are coupled so that CloseIfSkip can read true only while FromRMUpgrade is false.
 */
namespace GARMEREL.Lib.SmartLink
{
    public class EnvironmentSelectionExecuteFormParameters
    {
        public bool CloseIfSkip { get; set; }

        public int? CurrentEnvironment { get; set; }

        public string Message { get; set; }

        public bool FromRMUpgrade { get; set; }

        public bool? ShouldOpen { get; set; }

        public bool? AutoOpen { get; set; }

        public bool IsTestBase { get; set; }

        public string SystemDatabaseID { get; set; }

        /// <summary>
        /// Starts true unless assigned, unlike the other bool properties of this class, which start
        /// false.
        /// </summary>
        public bool HasRequiredFields { get; set; } = true;
    }

    public class EnvironmentSelectionResult
    {
        public bool? AutoOpen { get; set; }

        public string Message { get; set; }

        public int? Environment { get; set; }

        public string SystemDatabaseId { get; set; }

        public string DbDataBaseId { get; set; }

        public bool IsTestBase { get; set; }

        public bool HasRequiredFields { get; set; } = true;
    }

    public class ExecuteEnvironmentSelectionParams
    {
        public int SelectedEnvironment { get; set; }

        public bool FromRMUpgrade { get; set; }
    }

    public class SmartlinkWorkflowServerObject
    {
        public string CodUsuario { get; set; }

        public int? SelectedEnvironment { get; set; }

        public int? GParamsEnvironment { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public bool FromRMUpgrade { get; set; }

        public string TaskId { get; set; }

        public string SystemDatabaseId { get; set; }

        public bool HasRequiredFields { get; set; } = true;
    }

    public class EnvironmentSelectionContextParams
    {
        public string CodUsuario { get; set; }

        public bool FromRMUpgrade { get; set; }
    }

    public class EnvironmentSelectionExecuteActionParameters
    {
        private bool _fromRMUpgrade;

        /// <summary>
        /// Setting this to true also clears the stored close flag. Setting it back to false does
        /// not restore that flag, so CloseIfSkip stays false until it is assigned again.
        /// </summary>
        public bool FromRMUpgrade
        {
            get => _fromRMUpgrade;
            set
            {
                _fromRMUpgrade = value;
                if (_fromRMUpgrade)
                    _closeIfSkip = false;
            }
        }

        public bool CloseIfSkip
        {
            // Returns false whenever FromRMUpgrade is true, whatever the stored flag holds.
            get => !FromRMUpgrade && _closeIfSkip;
            set
            {
                // While FromRMUpgrade is true, an assignment of true is discarded. For example,
                // FromRMUpgrade = true followed by CloseIfSkip = true leaves the field false, and
                // a later FromRMUpgrade = false still reads CloseIfSkip as false.
                if (!FromRMUpgrade)
                    _closeIfSkip = value;
                else
                    _closeIfSkip = false;
            }
        }

        public bool ShouldOpen { get; set; } = true;

        /// <summary>
        /// Starts true, so a new instance reads CloseIfSkip as true until FromRMUpgrade is set to
        /// true.
        /// </summary>
        private bool _closeIfSkip = true;
    }
}
