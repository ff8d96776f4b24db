/*
 * Serializable exception type that only passes its message on to the base application exception.
 */
namespace GARMEREL.Lib {
	[global::System.Serializable]
	public class SOLRITRAAttributeNotFoundException : SOLRITRAApplicationException {
		public SOLRITRAAttributeNotFoundException(string message) : base(message) {
		}
	}
}
