/*
 * Read-only description of one store product, handed to IStoreEventHandler.OnProductDetails;
 * PurchaseDate is nullable, so it can carry no date.
 */
using System;


namespace EvneNor.Bridge.API
{
	public interface IProductDetails
	{
		string ProductId { get; }
		string Title { get; }
		string Description { get; }
		string PriceString { get; }
		string CurrencyUnit { get; }
		float Price { get; }
		Nullable<DateTime> PurchaseDate { get; }
		string Token { get; }
	}
}
