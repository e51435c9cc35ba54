namespace PriroNia.Models
{
	/// <summary>
	/// NotSet is last, so the default zero value is Velviza, not NotSet.
	/// </summary>
	public enum IsVelvizaState
	{
		Velviza,
		NotVelviza,
		NotSet
	}
}
