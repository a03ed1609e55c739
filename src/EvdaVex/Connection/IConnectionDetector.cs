/*
 * Reports internet availability as a ConnectionMessage from one parameterless method.
 */
namespace EvdaVex.Connection
{
	public interface IConnectionDetector
	{

		ConnectionMessage IsConnectionToInternetAvailable();


	}
}
