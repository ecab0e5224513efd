/*
 * Data models for the store's commerce setup, filled through the JsonSerializable stream
 * serializer, with each type mapping its fields to JSON keys in Serialize. CommerceConfig holds a
 * list of SKUs. Each SKU reads a product_ids object keyed by store and flattens its ios, am and
 * facebook entries into its own string fields. CurrencyAmount pairs an amount with a currency
 * type.
 */
using System.Collections.Generic;

namespace TalreRia
{
    /// <summary>
    /// A simple model of currency amounts. 
    /// </summary>
    public sealed class CurrencyAmount : JsonSerializable.ISerializable
    {
        public  int amount;
        public  string  currency_type;

        public CurrencyAmount()
        {
            // Defaults to zero of the Nonpremium currency until serialized.
            this.amount = 0;
            this.currency_type = "Nonpremium";
        }

        public void Serialize(JsonSerializable.IStreamSerializer s) {
            // The JSON key is currency, not currency_type.
            s.Serialize("currency", ref currency_type);
            s.Serialize("amount", ref amount);
        }     
    }

    /// <summary>
    /// A SKU represents a purchase product. A purchase product may have many store product ids. 
    /// </summary>
    public sealed class SKU : JsonSerializable.ISerializable
    {
        public  string  symbol;
        public  string  productid_ios_sandbox;
        public  string  productid_ios_production;
        public  string  productid_am_production;
        public  string  productid_facebook_production;

        // Needed for deserialization
        public SKU()
        {
        }

        public void Serialize(JsonSerializable.IStreamSerializer s) {
            // Starts empty for the serializer to fill. It is local, so only the fields copied out
            // of it below stay on the SKU.
            var product_ids_dict = new Dictionary<string,ProductId>();

            s.Serialize("symbol", ref symbol);
            s.SerializeDictionary<ProductId>("product_ids", ref product_ids_dict);

            // Guards against the serializer leaving the dictionary null. A missing store key
            // leaves that field unchanged.
            if (product_ids_dict != null) {
                ProductId ios;
                if (product_ids_dict.TryGetValue("ios", out ios)) {
                    // Only ios supplies a sandbox id; am and facebook supply production only.
                    productid_ios_production = ios.production;
                    productid_ios_sandbox = ios.sandbox;
                }

                ProductId am;
                if (product_ids_dict.TryGetValue("am", out am)) {
                    productid_am_production = am.production;
                }

                ProductId facebook;
                if (product_ids_dict.TryGetValue("facebook", out facebook)) {
                    productid_facebook_production = facebook.production;
                }
            }
        }
    }

    public sealed class ProductId : JsonSerializable.ISerializable
    {
        public  string  sandbox;
        public  string  production;

        public void Serialize(JsonSerializable.IStreamSerializer s) {
            s.Serialize("sandbox", ref sandbox);
            s.Serialize("production", ref production);
        }     
    }

    /// <summary>
    /// The commerce config acts as a mapping of purchase products (SKUs) to store products (product ids). 
    /// </summary>
    public sealed class CommerceConfig : JsonSerializable.ISerializable
    {
        public  List<SKU>  skus;
        
        // Needed for deserialization
        public CommerceConfig()
        {
        }

        public void Serialize(JsonSerializable.IStreamSerializer s) {
            s.SerializeList<List<SKU>>("skus", ref skus);
        }
    }
}
