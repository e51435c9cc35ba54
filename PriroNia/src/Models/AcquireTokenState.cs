/*
 * Outcomes of acquiring a token; NotSet is last, so the default zero value is Ok.
 */
namespace PriroNia.Models
{
	public enum AcquireTokenState
	{
		Ok,
		NoMsalAccountFound,
		AcquireTokenSilentException,
		NotSet
	}
}
