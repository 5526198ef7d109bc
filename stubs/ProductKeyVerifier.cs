// Stand-in for the product-key check, compiled into the client. The real check is not part of
// this project; this one refuses every key, so no key passes it.
public static class ProductKeyVerifier
{
	public enum ProductType { KnightsGuild }

	public static bool VerifyKey(string key, ProductType type, out int version)
	{
		version = 0;
		return false;
	}
}
