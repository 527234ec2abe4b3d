/*
 * Holds the Nps survey data: categories that contain selectable options, and score entries with
 * store names and logos. Selected, Options and Otro are set through BaseItem.SetProperty with
 * their property names. The fields mapped from JSON are plain auto-properties.
 */
using LanbeLia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanbeLia.Model
{
    public class NpsCategoryModel : BaseItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        bool _selected = false;
        public bool Selected { get { return _selected; } set { SetProperty(ref _selected, value, "Selected"); } }

        List<NpsOptionModel> _options;
        public List<NpsOptionModel> Options { get { return _options; } set { SetProperty(ref _options, value, "Options"); } }
    }

    public class NpsOptionModel : BaseItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// True when the lowercased Name contains "otro", so "Otros" gives true. A null Name gives
        /// false through the null-conditional chain and the == true test.
        /// </summary>
        public bool IsOther { get { return Name?.ToLower()?.Contains("otro") == true; } }

        bool _selected = false;
        public bool Selected { get { return _selected; } set { SetProperty(ref _selected, value, "Selected"); } }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        string _otro = "";
        public string Otro { get { return _otro; } set { SetProperty(ref _otro, value, "Otro"); } }

    }

    public class NpsScore
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("store")]
        public string Store { get; set; }

        [JsonProperty("storeLogoBlack")]
        public string StoreLogoBlack { get; set; }

        [JsonProperty("storeLogoWhite")]
        public string StoreLogoWhite { get; set; }
    }
}
