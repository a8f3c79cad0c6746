/*
 * Shared enumerations for field data types, column and row delimiters, geographic city scope,
 * region type, next-of-kin kind, export formats and physician or facility roles.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace models
{
    public enum fieldDataType
    {
        setting,
        list,
        text,
        numeric,
        datetime
    }

    public enum fieldDelimiter
    {
        comma,
        pipe,
        tab,
        colon,
        semicolon,
        custom
    }

    /// <summary>
    /// The numbering starts at 1, so the default value 0 is not one of the named members; the same
    /// holds for geoRegionType and physicianFacilityType.
    /// </summary>
    public enum geoCityScope
    {
        NoCities = 1,
        CitiesByCountry = 2,
        CitiesByRegion = 3,
        CitiesBySubRegion = 4
    }

    public enum geoRegionType
    {
        Region = 1,
        Territory = 2
    }

    public enum nextOfKinEnum
    {
        Person,
        Organization
    }

    public enum outputFormat
    {
        JSON,
        XML,
        Excel,
        OldExcel,
        Delimited,
        FixedWidth,
        HL7_2_5_1
    }

    public enum physicianFacilityType
    {
        CarePhysician = 1,
        OtherPhysician = 2,
        CollectionFacility = 3,
        AnalysisFacility = 4,
        ReportingFacility = 5,
        OtherFacility = 6
    }

    public enum rowDelimiter
    {
        CRLF,
        CR,
        LF
    }
}
