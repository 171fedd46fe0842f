using System.Collections.Generic;

namespace Lumia.MomentEditor.Common
{
    /// <summary>
    /// Carries the GPS latitude, longitude and altitude properties of one image so they can be
    /// written onto another image.
    /// </summary>
    class GpsPropertyWrapper
    {
        private const string LatitudeNumeratorString = "System.GPS.LatitudeNumerator";
        private const string LatitudeDenominatorString = "System.GPS.LatitudeDenominator";
        private const string LatitudeRefString = "System.GPS.LatitudeRef";
        private const string LongitudeNumeratorString = "System.GPS.LongitudeNumerator";
        private const string LongitudeDenominatorString = "System.GPS.LongitudeDenominator";
        private const string LongitudeRefString = "System.GPS.LongitudeRef";
        private const string AltitudeNumeratorString = "System.GPS.AltitudeNumerator";
        private const string AltitudeDenominatorString = "System.GPS.AltitudeDenominator";
        private const string AltitudeRefString = "System.GPS.AltitudeRef";

        uint[] latitudeNumeratorVal;
        uint[] latitudeDenominatorVal;
        string latitudeRefVal;

        uint[] longitudeNumeratorVal;
        uint[] longitudeDenominatorVal;
        string longitudeRefVal;
        
        uint[] altitudeNumeratorVal;
        uint[] altitudeDenominatorVal;
        string altitudeRefVal;

        public GpsPropertyWrapper(IDictionary<string, object> properties)
        {
            // The indexer throws KeyNotFoundException if a key is absent, so the dictionary must
            // come from a request built with GetPropertyRequestList; a missing value must be
            // present as null, and a value of another type fails the cast.
            latitudeNumeratorVal = (uint[])properties[LatitudeNumeratorString];
            latitudeDenominatorVal = (uint[])properties[LatitudeDenominatorString];
            latitudeRefVal = (string)properties[LatitudeRefString];

            longitudeNumeratorVal = (uint[])properties[LongitudeNumeratorString];
            longitudeDenominatorVal = (uint[])properties[LongitudeDenominatorString];
            longitudeRefVal = (string)properties[LongitudeRefString];

            altitudeNumeratorVal = (uint[])properties[AltitudeNumeratorString];
            altitudeDenominatorVal = (uint[])properties[AltitudeDenominatorString];
            altitudeRefVal = (string)properties[AltitudeRefString];
        }

        /// <summary>
        /// Lists every key the constructor reads, so retrieving these properties yields a
        /// dictionary the constructor can index without a missing key.
        /// </summary>
        public static List<string> GetPropertyRequestList()
        {
            List<string> properties = new List<string>();

            properties.Add(LatitudeNumeratorString);
            properties.Add(LatitudeDenominatorString);
            properties.Add(LatitudeRefString);

            properties.Add(LongitudeNumeratorString);
            properties.Add(LongitudeDenominatorString);
            properties.Add(LongitudeRefString);

            properties.Add(AltitudeNumeratorString);
            properties.Add(AltitudeDenominatorString);
            properties.Add(AltitudeRefString);

            return properties;
        }

        /// <summary>
        /// Each coordinate is written only when its numerator, denominator and reference are all
        /// non-null, so a partial coordinate is never saved; with no GPS data the result is empty.
        /// </summary>
        public IDictionary<string, object> GetPropertySaveDictionary()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();

            // The three values of one coordinate are added together or not at all, because a
            // rational with no denominator or reference cannot be read back.
            if (latitudeNumeratorVal != null &&
                latitudeDenominatorVal != null &&
                latitudeRefVal != null)
            {
                properties.Add(LatitudeNumeratorString, latitudeNumeratorVal);
                properties.Add(LatitudeDenominatorString, latitudeDenominatorVal);
                properties.Add(LatitudeRefString, latitudeRefVal);
            }

            if (longitudeNumeratorVal != null &&
                longitudeDenominatorVal != null &&
                longitudeRefVal != null)
            {
                properties.Add(LongitudeNumeratorString, longitudeNumeratorVal);
                properties.Add(LongitudeDenominatorString, longitudeDenominatorVal);
                properties.Add(LongitudeRefString, longitudeRefVal);
            }

            if (altitudeNumeratorVal != null &&
                altitudeDenominatorVal != null &&
                altitudeRefVal != null)
            {
                properties.Add(AltitudeNumeratorString, altitudeNumeratorVal);
                properties.Add(AltitudeDenominatorString, altitudeDenominatorVal);
                properties.Add(AltitudeRefString, altitudeRefVal);
            }

            return properties;
        }
    }
}
