/*
 * Converts an amount in a given currency to US dollars inside a coroutine. It fetches the rate as
 * JSON from a web query and caches it per currency code for an hour. The result comes through
 * callbacks, not a return value, and null callbacks become no-ops.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

public static class CurrencyConverter {
    /// <summary>
    /// Mirrors the JSON shape query.results.rate[], where each entry has an id and a Rate. The
    /// default values keep the chain non-null when fields are absent.
    /// </summary>
    private sealed class CurrencyResponce
    {
        public sealed class Query
        {
            public sealed class Results
            {
                public sealed class Result {
                    public string id;
                    public double Rate = 1.0;
                }
                public Result[] rate = new Result[0];
            }
            public Results results = new Results();
        }

        public Query query = new Query();
    }
    private sealed class CurrencyRate
    {
        public DateTime lastUpdate = DateTime.UtcNow;
        public double rate = 1.0;
    }

    /// <summary>
    /// Holds the inverse of the fetched Rate, so a cache hit multiplies instead of dividing.
    /// </summary>
    private static readonly Dictionary<string, CurrencyRate> currenciesRate = new Dictionary<string, CurrencyRate>();

    private const string QUERY_FORMAT = "https://query.yahooapis.com/v1/public/yql?q=select%20*%20from%20yahoo.finance.xchange%20where%20pair%20in%20(%22USD%22%2C%20%22{0}%22)&format=json&env=store%3A%2F%2Fdatatables.org%2Falltableswithkeys&callback=";

    public static Coroutine ConvertToUSD(string currency, double value, Action<double> onSuccess, Action onFailed)
    {
        return Coroutiner.StartCoroutine(ConvertToUSDRoutine(currency, value, onSuccess ?? delegate (double v) { }, onFailed ?? delegate () { }));
    }

    static IEnumerator ConvertToUSDRoutine(string currency, double value, Action<double> onSuccess, Action onFailed)
    {
        if (string.IsNullOrEmpty(currency)) {
            onFailed();
            yield break;
        }

        CurrencyRate currencyRate;
        // Fetches again when the code is new or its entry is more than one hour old, counted from
        // when the entry was created.
        if (!currenciesRate.TryGetValue(currency, out currencyRate) || (DateTime.UtcNow - currencyRate.lastUpdate).TotalHours > 1.0)
        {
            WWW www = new WWW(string.Format(QUERY_FORMAT, currency));
            while (!www.isDone)
            {
                yield return null;
            }
            CurrencyResponce responce = null;
            try
            {
                responce = JsonConvert.DeserializeObject<CurrencyResponce>(www.text);
            }
            catch (Exception ex)
            {
                Debug.LogErrorF("Exception while parse currency convertation info for \"{0}\": {1}", currency, ex);
            }
            finally
            {
                www.Dispose();
            }

            if (responce == null)
            {
                onFailed();
                yield break;
            }

            try
            {
                // Entries are matched by the id "<code>=X", e.g. "EUR=X" for "EUR".
                string id = currency + "=X";
                var result = responce.query.results.rate.FirstOrDefault(res => res.id == id);
                if (result == null) {
                    Debug.LogErrorF("Can't get convertation info for currency \"{0}\"", currency);
                    onFailed();
                } else {
                    // Example: a Rate of 4.0 turns 100 into 25 now and caches 0.25, so a later 100
                    // within the hour also gives 100 * 0.25 = 25. onSuccess runs inside the try,
                    // so an exception it throws ends in onFailed.
                    currenciesRate[currency] = new CurrencyRate {
                        rate = 1.0 / result.Rate
                    };
                    onSuccess(value / result.Rate);
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorF("Can't get convertation info for currency \"{0}\"; exception: {1}", currency, ex);
                onFailed();
            }
        }
        else
        {
            onSuccess(value * currencyRate.rate);
        }
    }
}
