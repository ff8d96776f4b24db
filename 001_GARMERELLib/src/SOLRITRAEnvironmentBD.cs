namespace GARMEREL.Lib {
	/// <summary>
	/// Representa o ambiente de banco de dados.
	/// </summary>
	public class SOLRITRAEnvironmentBD : SOLRITRAEnum<SOLRITRAEnvironmentBDEnum> {
	}
}
