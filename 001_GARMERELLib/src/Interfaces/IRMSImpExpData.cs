/*
 * Reads a named file into the list of import/export items it contains.
 */
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSImpExpData
    {
        List<ImpExp.SOLRITRAImpExpDataItem> GetImportItems(String fileName);
    }
}
