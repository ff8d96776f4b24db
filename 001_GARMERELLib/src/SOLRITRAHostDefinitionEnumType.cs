/*
 * Closes the generic SOLRITRAEnum over SOLRITRAHostDefinitionEnum as a named non-generic type.
 */
namespace GARMEREL.Lib;

public class SOLRITRAHostDefinitionEnumType : SOLRITRAEnum<SOLRITRAHostDefinitionEnum>
{
}
