#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using GARMEREL.Lib.Server.FolderService;

namespace GARMEREL.Con.WebService.DocumentService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class copyDocumentToUploadAreaCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal copyDocumentToUploadAreaCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public string[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class createDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal createDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class createDocumentWithApprovementLevelsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal createDocumentWithApprovementLevelsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class createSimpleDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal createSimpleDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class createSimpleDocumentPrivateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal createSimpleDocumentPrivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class deleteDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal deleteDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class destroyDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal destroyDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class findMostPopularDocumentsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal findMostPopularDocumentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class findRecycledDocumentsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal findRecycledDocumentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getActiveDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getActiveDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getApproversCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getApproversCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public approverDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((approverDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getDocumentByExternalIdCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getDocumentByExternalIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getDocumentContentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getDocumentContentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public byte[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getDocumentVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getDocumentVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getRelatedDocumentsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getRelatedDocumentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getReportSubjectIdCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getReportSubjectIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public int Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getSecurityCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getSecurityCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public documentSecurityConfigDto[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((documentSecurityConfigDto[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class getUserPermissionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getUserPermissionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public int Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class restoreDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal restoreDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class updateDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal updateDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class updateDocumentWithApprovementLevelsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal updateDocumentWithApprovementLevelsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class updateSimpleDocumentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal updateSimpleDocumentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class validateIntegrationRequirementsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal validateIntegrationRequirementsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public webServiceMessage[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((webServiceMessage[])(this.results[0]));
            }
        }
    }
}
#pragma warning restore 1591
