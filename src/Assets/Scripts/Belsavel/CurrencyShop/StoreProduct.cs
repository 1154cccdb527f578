/*
 * Base store product whose fields are filled by subclasses. It derives a numeric price and a
 * display price from the store's price strings and classifies the product by an integer type code.
 */
#pragma warning disable 108, 114, 219
using System;
using System.Globalization;
using Belsavel.Shop;
namespace Belsavel.CurrencyShop
{
	[Serializable]
	public abstract class StoreProduct : IStoreProduct
	{
		float _numericPrice;
		protected int _productType;
		public string ProductId
		{
			get;
			protected set;
		}
		public string Title
		{
			get;
			protected set;
		}
		public string Price
		{
			get;
			protected set;
		}
		public string Description
		{
			get;
			protected set;
		}
		public string CurrencyCode
		{
			get;
			protected set;
		}
		public string Image
		{
			get;
			protected set;
		}
		public string FormattedPrice
		{
			get;
			protected set;
		}
		public StoreProductBannerType BannerType
		{
			get;
			protected set;
		}
		/// <summary>
		/// Keeps only digits and turns both ',' and '.' into '.', so "$4.99" and "4,99 €" both
		/// parse as 4.99. "1,299.99" becomes "1.299.99", which float.Parse rejects, and the result
		/// is 0. Only a positive result is cached, so a 0 is worked out again on each read.
		/// </summary>
		public float NumericPrice
		{
			get
			{
				if (_numericPrice > 0)
				{
					return _numericPrice;
				}

				if (string.IsNullOrEmpty(Price))
				{
					return 0;
				}
				
				string result = string.Empty;
				for (int i = 0; i < Price.Length; i++)
				{
					if (Price[i] == ',' || Price[i] == '.')
					{
						result += '.';
					}
					else if (Price[i] >= '0' && Price[i] <= '9')
					{
						result += Price[i];
					}
				}
				
				try
				{
					_numericPrice = float.Parse(result, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					_numericPrice = 0;
				}
				
				return _numericPrice;
			}
		}
		/// <summary>
		/// Prefers the store's formatted price; otherwise it joins code and raw price, giving
		/// "USD4.99" for code "USD" and price "4.99".
		/// </summary>
		public string PriceString
		{
			get
			{
				if (!string.IsNullOrEmpty(FormattedPrice))
				{
					return FormattedPrice;
				}
				
				return CurrencyCode + Price;
			}
		}
		public int Amount
		{
			get;
			protected set;
		}
		public int Discount
		{
			get;
			protected set;
		}
		public bool IsBundle
		{
			get
			{
				return _productType == 2;
			}
		}
		public bool IsFavorPackage
		{
			get
			{
				return _productType == 10;
			}
		}
		public bool IsCoinPackage
		{
			get
			{
				return _productType == 11;
			}
		}
		public bool IsEnergyPackage
		{
			get
			{
				return _productType == 12;
			}
		}
		public bool IsFoodPackage
		{
			get
			{
				return _productType == 13;
			}
		}
		/// <summary>
		/// True for the four package codes 10 to 13; a bundle (code 2) is not counted.
		/// </summary>
		public bool IsPackage
		{
			get
			{
				return (IsCoinPackage || IsEnergyPackage || IsFavorPackage || IsFoodPackage);
			}
		}
		public abstract void Purchase(Action successCallback, Action<string> errorCallback, Action cancelCallback);
	}
}
