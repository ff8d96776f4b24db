using System.Drawing.Design;

namespace GARMEREL.Lib.SpreadSheet
{
}
