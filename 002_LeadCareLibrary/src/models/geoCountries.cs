/*
 * Models a country → region → sub-region → city hierarchy filled from fileIO readers. geoCountries
 * holds the country list and looks countries up by two-letter code, ignoring case. A geoCountry is
 * loaded in steps: loadRegions replaces its region list and adds territories when hasTerritories
 * is set, loadSubRegions spreads one country-wide sub-region read across the regions, and
 * loadCitiesPostalCodes or loadRegion attach cities to the country or to each region and
 * sub-region. The cities and postcodes getters at country, region and sub-region level build
 * cached, sorted lists from the level below on their first non-empty read, so loading must happen
 * before those getters are used.
 */
using DorveDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace models {
    /// <summary>
    /// Holds the country list. countries stays null after the parameterless constructor until
    /// loadCountries runs, and every lookup below reads it directly.
    /// </summary>
    public class geoCountries {
        #region Variables and Declarations

        #region Properties
        
        public List<geoCountry> countries { get; set; }
        
        #endregion

        #endregion

        #region Constructors

        public geoCountries() {}
        
        /// <summary>
        /// Passing false leaves countries null, the same as the parameterless constructor.
        /// </summary>
        public geoCountries(bool loadFromFile) {
            if (loadFromFile) {
                this.countries = fileIO.readCountries_fromFile();
            }
        }
        
        #endregion

        /// <summary>
        /// Replaces the current list with a fresh read; geoCountry objects handed out earlier still
        /// point at the old entries and get none of the new data.
        /// </summary>
        public void loadCountries() {
            this.countries = fileIO.readCountries_fromFile();
        }

        public bool countryIsLoaded(string ISO2) {
            var _rslt = false;
            // Both sides are lowercased before comparing, so "us" and "US" find the same entry.
            var _country = this.countries.Find(x => x.ISO2.ToLower() == ISO2.ToLower());
            if (_country != null) { _rslt = true; }
            return _rslt;
        }

        public bool countryHasRegions(string ISO2) {
            // An unknown code gives false rather than an error. A known country answers from its
            // regions list, which every constructor starts empty until something such as
            // loadRegions fills it.
            var country = this.countries.Find(x => x.ISO2.ToLower() == ISO2.ToLower());
            if (country == null) { return false; }
            if (country.regions.Count > 0) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Never returns null. An unknown code yields a new geoCountry built from that code, and it
        /// is not added to countries, so repeated calls give separate objects and any loading done
        /// on one of them is not kept.
        /// </summary>
        public geoCountry getCountry(string ISO2) {
            geoCountry _geoCountry = this.countries.Find(x => x.ISO2.ToLower() == ISO2.ToLower());
            if (_geoCountry == null) {
                _geoCountry = new geoCountry(ISO2);
            }
            return _geoCountry;
        }
    }

    /// <summary>
    /// Establishes a country, utilizing the ISO 3166 two (2) and three (3) character codes standard
    /// https://en.wikipedia.org/wiki/ISO_3166-1_alpha-2
    /// https://en.wikipedia.org/wiki/ISO_3166-1_alpha-3
    /// </summary>
    public class geoCountry {

        #region Variables and Declarations

        // Cache for loaded geo city list
        private List<geoCity> _cities { get; set; }

        // Cache for loaded geo postcode list
        private List<string> _postcodes { get; set; }

        #region Properties

        public string ISO2 { get; set; }    // ISO 3166 two (2) character country code
        public string ISO3 { get; set; }    // ISO 3166 three (3) character country code
        public string name { get; set; }

        public bool hasGeoData { get; set; }  // True by default if .ISO2 == "US"

        public bool hasTerritories { get; set; }    // True by default if .ISO2 == "US"

        /// <summary>
        /// On first read, builds the list from the cities of every region in region order, sorts it
        /// by name and caches it in _cities. The rebuild runs only while the cache is empty, so a
        /// country whose regions hold no cities scans its regions again on every read, and cities
        /// added to regions after a non-empty build are not picked up. Setting the property
        /// replaces the cache outright.
        /// </summary>
        public List<geoCity> cities {
            // Cities are by-reference/class-copied from region records
            get {
                if (this._cities == null) { this._cities = new List<geoCity>(); }

                if (this._cities.Count == 0) {
                    // Only load if we haven't already
                    if (this.regions.Count > 0) {
                        foreach (var _region in this.regions) {
                            if (_region.cities.Count > 0) {
                                foreach (var _city in _region.cities) {
                                    this._cities.Add(_city);
                                }
                            }
                        }
                    }
                    // OrderBy returns a new sequence, so the sorted copy replaces the working list
                    // instead of sorting it in place.
                    this._cities = this._cities.OrderBy(x => x.name).ToList();
                }
                
                return this._cities;
            }
            set {
                this._cities = value;
            }
        }

        // https://en.wikipedia.org/wiki/Postal_code
        public List<string> postcodes {
            // Builds lazily in the same way as cities, drawing on each region's postcodes getter,
            // which gathers from that region's sub-regions. The result is sorted with the default
            // string comparer, and duplicates across regions are kept.
            get {
                // Postcodes are by-reference/class-copied from region records
                if (this._postcodes == null) { this._postcodes = new List<string>(); }

                if (this._postcodes.Count == 0) {
                    // Only load if we haven't already
                    if (this.regions.Count > 0) {
                        foreach (var _region in this.regions) {
                            if (_region.postcodes.Count > 0) {
                                foreach (var _postcode in _region.postcodes) {
                                    this._postcodes.Add(_postcode);
                                }
                            }
                        }
                    }
                    this._postcodes.Sort();
                }
                
                return this._postcodes;
            }
            set {
                this._postcodes = value;
            }
        }

        /// <summary>
        /// Every constructor starts this empty, and loadRegions replaces it. The cities and
        /// postcodes getters and loadRegion all read it without a null check.
        /// </summary>
        public List<geoRegion> regions { get; set; }
        
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize an empty class
        /// </summary>
        public geoCountry() {
            this.ISO2 = String.Empty;
            this.ISO3 = String.Empty;
            this.name = String.Empty;
            this.regions = new List<geoRegion>();
            this.hasGeoData = false;
            this.hasTerritories = false;
        }

        /// <summary>
        /// Initialize by-reference class with only basic country data, loaded by a geoCountries collection
        /// </summary>
        /// <param name="ISO2"></param>
        public geoCountry(string ISO2) {
            this.ISO2 = ISO2;
            this.ISO3 = String.Empty;
            this.name = String.Empty;
            this.regions = new List<geoRegion>();
            // This is an exact, case-sensitive comparison: "us" leaves both flags false, even
            // though lookups in geoCountries ignore case.
            if (ISO2 == "US") { 
                this.hasGeoData = true;
                this.hasTerritories = true; 
            } else {
                this.hasGeoData = false;
                this.hasTerritories = false;
            }
        }

        /// <summary>
        /// Constructor to initialize a basic geoCountry record
        /// </summary>
        /// <param name="ISO2"></param>
        /// <param name="ISO3"></param>
        /// <param name="name"></param>
        public geoCountry(string ISO2, string ISO3, string name, bool hasGeoData = false, bool hasTerritories = false) {
            this.ISO2 = ISO2;
            this.ISO3 = ISO3;
            this.name = name;
            this.regions = new List<geoRegion>();
            this.hasGeoData = hasGeoData;
            this.hasTerritories = hasTerritories;
        }
        #endregion

        /// <summary>
        /// Never returns null. When hasGeoData is false, the result is a bare new region. Otherwise
        /// it is the entry in regions whose abbrev matches ignoring case, so regions must already
        /// be loaded. Sub-regions and cities are then re-read into that shared entry, which changes
        /// the country's own region object in place. With no match, the result is again a bare
        /// region that is not added to regions.
        /// </summary>
        public geoRegion loadRegion(string regionAbbrev, bool includeSubRegions = true, bool includeCitiesPostalCodes = true) {
            var _region = new geoRegion(this.ISO2, regionAbbrev);
            if (!this.hasGeoData) {
                return _region;
            } else {
                // Return any loaded geo/region records for this country
                _region = this.regions.Find(x => x.abbrev.ToLower() == regionAbbrev.ToLower());

                if (_region != null) {

                    // Load subregions
                    if (includeSubRegions) {
                        // Sub-regions are loaded before cities because the city step spreads
                        // cities onto region.subregions. In the reverse order, cities would go to
                        // the old sub-region objects, which this read would then replace.
                        this.loadRegion_subRegions(ref _region);
                    }

                    // Load cities & postcode relationships
                    if (includeCitiesPostalCodes) {
                        this.loadRegion_citiesPostalCodes(ref _region);
                    }

                    return _region;
                } else {
                    return _region = new geoRegion(this.ISO2, regionAbbrev);
                }
            }
        }

        public void loadRegion_subRegions(ref geoRegion region) {
            // Replaces the region's sub-region list with a read for that region only, then copies
            // the parent's regionCode onto each sub-region.
            region.subregions = fileIO.readSubregions_fromFile(this.ISO2, this.ISO3, region.abbrev);
            if (region.subregions.Count > 0) {
                foreach (var subregion in region.subregions) {
                    subregion.regionCode = region.regionCode;
                }
            }
        }

        public void loadRegion_citiesPostalCodes(ref geoRegion region) {
            // _cityScope starts as NoCities and is passed by ref so the reader can report how its
            // rows are organised; only CitiesBySubRegion triggers the split below.
            var _cityScope = geoCityScope.NoCities;
            region.cities = fileIO.readCitiesPostCodes_fromFile(this.ISO2, this.ISO3, region.abbrev, ref _cityScope);
            if (_cityScope == geoCityScope.CitiesBySubRegion) {
                foreach (var _subregion in region.subregions) {
                    // A city goes to a sub-region when subregionIdentifier equals subregionCode
                    // exactly, case included. Cities with no matching sub-region stay only in
                    // region.cities, and a matched city object sits in both lists at once.
                    _subregion.cities = region.cities.FindAll(x => x.subregionIdentifier == _subregion.subregionCode);
                }
            }
        }


        /// <summary>
        /// Replaces the regions list outright, which drops any sub-regions or cities attached to
        /// the previous region objects.
        /// </summary>
        public void loadRegions(bool includeTerritories = true, bool includeSubRegions = true) {
            // Load basic regions
            this.regions = fileIO.readRegions_fromFile(this.ISO2, this.ISO3, geoRegionType.Region);

            // Load territories (if any)
            if (includeTerritories && this.hasTerritories) {
                // Territories are read as a second region type and appended after the basic
                // regions. geoRegion holds no type field, so afterwards they cannot be told apart
                // from regions in the list.
                var territories = fileIO.readRegions_fromFile(this.ISO2, this.ISO3, geoRegionType.Territory);
                if (territories.Count > 0) {
                    foreach (var _territory in territories) {
                        this.regions.Add(_territory);
                    }
                }
            }

            // Load sub-regions
            if (includeSubRegions) {
                this.loadSubRegions();
            }
        }

        /// <summary>
        /// Reads every sub-region of the country in one call with a null region, then gives each
        /// region the subset whose regionAbbrev equals its abbrev exactly, along with its
        /// regionCode. This must run after regions are loaded. When the read returns nothing, each
        /// region keeps whatever sub-regions it already had.
        /// </summary>
        public void loadSubRegions() {
            var _subregions = fileIO.readSubregions_fromFile(this.ISO2, this.ISO3, null);
            if (_subregions.Count > 0) {
                foreach (var _region in this.regions) {

                    _region.subregions = _subregions.FindAll(x => x.regionAbbrev == _region.abbrev);
                    foreach (var _subRegion in _region.subregions) {
                        _subRegion.regionCode = _region.regionCode;
                    }

                }
            }
        }

        /// <summary>
        /// Tries a country-level read first, with an empty region abbreviation. If that returns
        /// rows, they become the country's cities and flattened postcodes directly. Otherwise each
        /// region is read separately and its cities are stored on the region, and the country-level
        /// getters gather them later.
        /// </summary>
        public void loadCitiesPostalCodes() {

            var _cityScope = geoCityScope.NoCities;
            var _cities = fileIO.readCitiesPostCodes_fromFile(this.ISO2, this.ISO3, "", ref _cityScope);

            if (_cities.Count == 0) {
                // There is no cities/postcodes data at the country level
                if (this.regions.Count > 0) {

                    foreach (var _region in this.regions) {
                        // The same _cityScope variable is passed for every region without being
                        // reset, so each region's split depends on what the reader leaves in it
                        // after that region's call.
                        _cities = fileIO.readCitiesPostCodes_fromFile(this.ISO2, this.ISO3 ,_region.abbrev, ref _cityScope);
                        _region.cities = _cities;

                        if (_cityScope == geoCityScope.CitiesBySubRegion) {
                            foreach (var _subregion in _region.subregions) {
                                _subregion.cities = _cities.FindAll(x => x.subregionIdentifier == _subregion.subregionCode);
                            }
                        }
                    }

                }
            } else {
                // Cities/postcodes data at the country level
                this.cities = _cities.OrderBy(x => x.name).ToList();
                // Setting both caches here makes the lazy getters see non-empty lists, so they
                // will not rebuild from regions. For example, city A with postcodes "2","1" and
                // city B with "3" give postcodes "1","2","3".
                this.postcodes = _cities.SelectMany(x => x.postcodes).OrderBy(x => x).ToList();
            }
        }
    }

    /// <summary>
    /// Region level of the hierarchy. Its cities and postcodes getters gather from subregions in
    /// the same way geoCountry gathers from regions. When a load method has assigned cities
    /// directly, that list is returned as it stands.
    /// </summary>
    public class geoRegion {

        #region Variables and Declarations

        // Cache for loaded geo city list
        private List<geoCity> _cities { get; set; }

        // Cache for loaded geo postcode list
        private List<string> _postcodes { get; set; }

        #region Properties

        public string countryISO2 { get; set; }
        public string regionCode { get; set; }
        public string abbrev { get; set; }
        public string name { get; set; }

        /// <summary>
        /// Every constructor sets this to an empty list, which the cities and postcodes getters
        /// rely on because they read subregions.Count without a null check.
        /// </summary>
        public List<geoSubRegion> subregions { get; set; }

        public List<geoCity> cities {
            // Cities are by-reference/class-copied from sub-region records
            get {
                if (this._cities == null) { this._cities = new List<geoCity>(); }

                // Rebuilds from sub-regions only while the cache is empty, so a list assigned
                // through the setter by loadRegion_citiesPostalCodes or loadCitiesPostalCodes
                // takes priority.
                if (this._cities.Count == 0) {
                    // Only load if we haven't already
                    if (this.subregions.Count > 0) {
                        foreach (var _subregion in this.subregions) {
                            if (_subregion.cities.Count > 0) {
                                foreach (var _city in _subregion.cities) {
                                    this._cities.Add(_city);
                                }
                            }
                        }
                    }
                    this._cities = this._cities.OrderBy(x => x.name).ToList();
                }
                
                return this._cities;
            }
            set {
                this._cities = value;
            }
        }

        // https://en.wikipedia.org/wiki/Postal_code
        public List<string> postcodes {
            // Gathered only from sub-region postcodes, not from this region's own cities, so a
            // region whose cities were assigned directly but has no sub-regions reports no
            // postcodes here.
            get {
                // Postcodes are by-reference/class-copied from sub-region records
                if (this._postcodes == null) { this._postcodes = new List<string>(); }

                if (this._postcodes.Count == 0) {
                    // Only load if we haven't already
                    if (this.subregions.Count > 0) {
                        foreach (var _subregion in this.subregions) {
                            if (_subregion.postcodes.Count > 0) {
                                foreach (var _postcode in _subregion.postcodes) {
                                    this._postcodes.Add(_postcode);
                                }
                            }
                        }
                    }
                    this._postcodes.Sort();
                }
                
                return this._postcodes;
            }
            set {
                this._postcodes = value;
            }
        }

        #endregion

        #endregion

        #region Constructors

        public geoRegion() {
            this.countryISO2 = string.Empty;
            this.regionCode = string.Empty;
            this.abbrev = string.Empty;
            this.name = string.Empty;
            this.subregions = new List<geoSubRegion>();
        }

        public geoRegion(string countryISO2) {
            this.countryISO2 = countryISO2;
            this.regionCode = string.Empty;
            this.abbrev = string.Empty;
            this.name = string.Empty;
            this.subregions = new List<geoSubRegion>();
        }

        public geoRegion(string countryISO2, string abbrev) {
            this.countryISO2 = countryISO2;
            this.regionCode = string.Empty;
            this.abbrev = abbrev;
            this.name = string.Empty;
            this.subregions = new List<geoSubRegion>();
        }

        public geoRegion(string countryISO2, string abbrev, string name) {
            this.countryISO2 = countryISO2;
            this.regionCode = string.Empty;
            this.abbrev = abbrev;
            this.name = name;
            this.subregions = new List<geoSubRegion>();
        }

        public geoRegion(string countryISO2, string regionCode, string abbrev, string name) {
            this.countryISO2 = countryISO2;
            this.regionCode = regionCode;
            this.abbrev = abbrev;
            this.name = name;
            this.subregions = new List<geoSubRegion>();
        }
        #endregion
    }

    /// <summary>
    /// Sub-region level between regions and cities. Its regionCode is copied in from the parent
    /// region by loadSubRegions or loadRegion_subRegions.
    /// </summary>
    public class geoSubRegion {
        
        #region Variables and Declarations

        // Cache for loaded geo postcode list
        private List<string> _postcodes { get; set; }

        #region Properties
        
        public string regionAbbrev { get; set; }
        public string regionCode { get; set; }
        public string subregionCode { get; set; }
        public string name { get; set; }

        public List<geoCity> cities { get; set; }

        public List<string> postcodes {
            // Flattens each city's postcodes and sorts them. The loaders assign cities wholesale,
            // so a new cities list assigned after a non-empty build does not refresh this cache.
            get {
                // Postcodes are by-reference/class-copied from city member records
                if (this._postcodes == null) { this._postcodes = new List<string>(); }

                if (this._postcodes.Count == 0) {
                    // Only load if we haven't already
                    if (this.cities.Count > 0) {
                        foreach (var _city in this.cities) {
                            if (_city.postcodes.Count > 0) {
                                foreach (var _postcode in _city.postcodes) {
                                    this._postcodes.Add(_postcode);
                                }
                            }
                        }
                    }
                    this._postcodes.Sort();
                }
                
                return this._postcodes;
            }
            set {
                this._postcodes = value;
            }
        }

        #endregion

        #endregion

        #region Constructors

        public geoSubRegion() {
            this.regionAbbrev = string.Empty;
            this.regionCode = string.Empty;
            this.subregionCode = string.Empty;
            this.name = string.Empty;
            this.cities = new List<geoCity>();
        }

        /// <summary>
        /// regionCode is left empty here; loadSubRegions or loadRegion_subRegions fill it from the
        /// parent region.
        /// </summary>
        public geoSubRegion(string regionAbbrev, string subregionCode, string name) {
            this.regionAbbrev = regionAbbrev;
            this.regionCode = string.Empty;
            this.subregionCode = subregionCode;
            this.name = name;
            this.cities = new List<geoCity>();
        }

        public geoSubRegion(string regionAbbrev, string regionCode, string subregionCode, string name) {
            this.regionAbbrev = regionAbbrev;
            this.regionCode = regionCode;
            this.subregionCode = subregionCode;
            this.name = name;
            this.cities = new List<geoCity>();
        }
        #endregion
    }

    /// <summary>
    /// subregionIdentifier is the value the loaders compare against geoSubRegion.subregionCode.
    /// Constructors that do not take it leave it null, so such cities are never assigned to a
    /// sub-region.
    /// </summary>
    public class geoCity {
        #region Variables and Declarations

        #region Properties

        public string regionAbbrev { get; set; }
        public string subregionIdentifier { get; set; }

        public string name { get; set; }

        public List<string> postcodes { get; set; }
        #endregion

        #region Constructors

        public geoCity() {
            this.name = string.Empty;
            this.postcodes = new List<string>();
        }

        public geoCity(string name) {
            this.name = name;
            this.postcodes = new List<string>();
        }

        public geoCity(string regionAbbrev, string name) {
            this.regionAbbrev = regionAbbrev;
            this.name = name;
            this.postcodes = new List<string>();
        }

        public geoCity(string regionAbbrev, string subregionIdentifier, string name) {
            this.regionAbbrev = regionAbbrev;
            this.subregionIdentifier = subregionIdentifier;
            this.name = name;
            this.postcodes = new List<string>();
        }

        public geoCity(string name, string[] postcodes) {
            this.name = name;
            // The array is copied into a new list, so later changes to the caller's array do not
            // reach this city.
            this.postcodes = new List<string>(postcodes);
        }

        public geoCity(string regionAbbrev, string name, string[] postcodes) {
            this.regionAbbrev = regionAbbrev;
            this.name = name;
            this.postcodes = new List<string>(postcodes);
        }

        public geoCity(string regionAbbrev, string subregionIdentifier, string name, string[] postcodes) {
            this.regionAbbrev = regionAbbrev;
            this.subregionIdentifier = subregionIdentifier;
            this.name = name;
            this.postcodes = new List<string>(postcodes);
        }
        #endregion

        #endregion
    }
}
