/*
 * Plain data holder for one menu entry; child entries nest recursively to form a tree.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib
{
    public class SOLRITRAMenuItemHtml
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string CodSistema { get; set; }
        public string Caption { get; set; }
        public string Path { get; set; }
        public string SecurityId { get; set; }
        public string ExecutionId { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public IEnumerable<SOLRITRAMenuItemHtml> Childrens { get; set; }
    }
}
