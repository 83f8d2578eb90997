/*
 * Converts a position between geodetic latitude/longitude in degrees and UTM-style northing,
 * easting and zone on the WGS84 ellipsoid, using series expansions of the transverse Mercator
 * projection with scale 0.9996. Each constructor loads the ellipsoid constants first, then fills
 * one form of the position and derives the other, and only then computes grid convergence, because
 * convergence needs the central meridian that the conversion records. The two offset methods turn
 * a vessel-relative offset into grid north and east shifts, add them to the stored northing and
 * easting, and convert the result back to latitude and longitude.
 */
using System;

namespace LanlaZo
{
    class GeoDeticPosition
    {
        private double dLatitude;                   // Geodetic position in INS position block
        private double dLongitude;  
        /// <summary>
        /// These starting values never survive construction, because every constructor either
        /// assigns northing and easting or runs CalculateUTM.
        /// </summary>
        private double dNorthing = 100;             // Grid position
        private double dEasting = -100;
        private int utmZone;                        // Zone for grid calculations
        /// <summary>
        /// Only the latitude/longitude constructor sets this true; the zone-taking constructor
        /// leaves the default false so its zone is kept, and UpdateGeodeticPosition keeps whichever
        /// mode was set.
        /// </summary>
        private bool bAutoZone;
        /// <summary>
        /// In degrees, as (longitude - central meridian) * sin(latitude); e.g. longitude 10,
        /// meridian 9, latitude 30 gives 0.5.
        /// </summary>
        private double dGridConvergence;            // Difference between detic position local grid north
        /// <summary>
        /// In degrees; both conversion directions write it, so it must be set before
        /// CalculateGridConvergence runs.
        /// </summary>
        private double dCentralMeridian;

        private double dEllipRadius;                // Earth Ellipsoid radius
        private double dRecipFlat;                  // Reciprocal of flattening factor
        private double dFlat;                       // Flattening factor
        private double dE;                          // Eccentricity
        private double dScale;                      // Scale factor for equatorial cylinder
        private double dLatScale;                   // Projection latitude
        private double dDegRad;                     // Degrees to radian conversion factor
        private double dEqScale;                    // Scale factor at equator

        public GeoDeticPosition(double latitude, double longitude)
        {
            // Must come first: dE and dEllipRadius feed every conversion that follows.
            MakeEarthWGS84();

            dLatitude = latitude;
            dLongitude = longitude;
            bAutoZone = true;

            CalculateUTM();
            CalculateGridConvergence();
        }

        public GeoDeticPosition(int zone, double northing, double easting)
        {
            MakeEarthWGS84();

            dNorthing = northing;
            dEasting = easting;
            bAutoZone = false;
            utmZone = zone;

            CalculateLatitudeLongitude();
            CalculateGridConvergence();
        }

        public GeoDeticPosition(double latitude, double longitude, int zone)
        {
            MakeEarthWGS84();

            dLatitude = latitude;
            dLongitude = longitude;
            // bAutoZone stays false here, so CalculateUTM uses this zone even if the longitude
            // lies outside it.
            utmZone = zone;

            CalculateUTM();
            CalculateGridConvergence();
        }

        public void UpdateGeodeticPosition(double latitude, double longitude)
        {
            dLatitude = latitude;
            dLongitude = longitude;

            CalculateUTM();
            CalculateGridConvergence();
        }

        public void GetNorthingEasting(out double northing, out double easting)
        {
            northing = dNorthing;
            easting = dEasting;
        }

        public void GetLatitudeLongitude(out double latitude, out double longitude)
        {
            latitude = dLatitude;
            longitude = dLongitude;
        }

        public void GetZone(out int zone)
        {
            zone = utmZone;
        }

        private void MakeEarthWGS84()
        {
            /* Earth ellipsoid for WGS84 datum */
            dEllipRadius = 6378137;                                    // m
            dRecipFlat = 298.257223563;
            dFlat = 1 / dRecipFlat;
            // Polar radius b = a(1 - f), about 6356752 m; dE is then sqrt((a² - b²) / a²), about
            // 0.0818.
            double dPolarRadius = dEllipRadius - dEllipRadius * dFlat;
            dE = Math.Sqrt(((dEllipRadius * dEllipRadius) - (dPolarRadius * dPolarRadius)) / (dEllipRadius * dEllipRadius));
            
            dScale = 1;                                         // Conformal Cartesian Grids
            dLatScale = 44;
            dDegRad = (0.01745329251994329444444444444444);

            // Scale at latitude dLatScale (44 degrees): cos(lat) / sqrt(1 - e² sin²(lat)).
            dEqScale = dScale * Math.Cos(dDegRad * dLatScale) / Math.Sqrt(1 - dE * dE *
                Math.Sin(dDegRad * dLatScale) * Math.Sin(dDegRad * dLatScale));
        }

        private void CalculateUTM()
        {
            double U, N, A2, A4, A6, Psi, Psi3, dLon0,
                 X, Y;
            double K0 = 0.9996;

            double rLatitude = dLatitude * Math.PI / 180.0;
            double rLongitude = (dLongitude * Math.PI / 180.0);

            // Calculate Zone for this position
            if (bAutoZone)
            {
                // Integer cast truncates toward zero: longitude 10 gives 1 + 31 = zone 32,
                // longitude -10 gives -1 + 30 = zone 29.
                if (dLongitude > 0)
                    utmZone = (int)((dLongitude / 6.0)) + 31;
                else
                    utmZone = (int)((dLongitude / 6.0)) + 30;
            }

            // Calculate Central Meredian for Zone
            dLon0 = (utmZone - 30) * 6.0 - 3;
            // Central meridian in degrees, e.g. zone 32 gives (32 - 30) * 6 - 3 = 9, zone 29 gives
            // -9.
            dCentralMeridian = dLon0;
            dLon0 = dLon0 * Math.PI / 180.0;

            // A2 is the second eccentricity squared; A4 and A6 below are tan² and A2·cos² of the
            // latitude, shared by the easting and northing series.
            A2 = (dE * dE) / (1.0 - (dE * dE));

            // N is the radius of curvature in the prime vertical at this latitude.
            N = dEllipRadius / (Math.Pow(1.0 - (dE * dE) * (Math.Sin(rLatitude) * Math.Sin(rLatitude)), 0.5));

            A4 = Math.Tan(rLatitude) * Math.Tan(rLatitude);
            A6 = A2 * Math.Pow(Math.Cos(rLatitude), 2.0);

            // Longitude difference from the central meridian in radians, scaled by cos(latitude);
            // the series below are powers of this.
            Psi = (rLongitude - dLon0) * Math.Cos(rLatitude);
            Psi3 = Math.Pow(Psi, 3.0);

            double Temp1 = (1.0 - A4 + A6) * Psi3 / 6.0 + ((5.0 - 18.0 * A4 + A4 * A4 + 72.0 * A6 - 58.0 * A2) * Math.Pow(Psi, 5.0)) / 120.0;
            X = K0 * N * (Psi + Temp1);
            
            // U is the meridian arc length from the equator to this latitude, as a series in the
            // eccentricity.
            U = dEllipRadius * ((1 - ((dE * dE) / 4.0) - (3.0 * Math.Pow(dE, 4) / 64.0) - (5 * Math.Pow(dE, 6) / 256)) * rLatitude - (3.0 * (dE * dE) / 8.0 + (3.0 * Math.Pow(dE, 4) / 32.0) + (45.0 * Math.Pow(dE, 6) / 1024.0)) * Math.Sin(2.0 * rLatitude) + (15.0 * Math.Pow(dE, 4.0) / 256.0 + 45.0 * Math.Pow(dE, 6.0) / 1024.0) * Math.Sin(4.0 * rLatitude) - (35.0 * Math.Pow(dE, 6) / 3072.0) * Math.Sin(6.0 * rLatitude));

            double Temp2 = (5.0 - A4 + 9.0 * A6 + 4.0 * A6 * A6) * Math.Pow(Psi, 4) / 24.0 + ((61.0 - 58.0 * A4 + A4 * A4 + 600.0 * A6 - 330.0 * A2) * Math.Pow(Psi, 6.0)) / 720.0;
            Y = K0 * (U + N * Math.Tan(rLatitude) * (Psi * Psi / 2.0 + Temp2));

            // False easting of 500000 m puts the central meridian there; a northing of zero or
            // less is treated as southern and gets 10000000 m added.
            dEasting = X + 500000.0;
            if (Y > 0)
                dNorthing = Y;
            else
                dNorthing = Y + 10000000.0;
        }

        /// <summary>
        /// Inverse used by the offset methods; it writes only the out values and reads utmZone and
        /// dLatitude from the stored state.
        /// </summary>
        private void CalculateLatitudeLongitude(double easting, double northing, out double latitude, out double longitude)
        {
            double LatitudeRadians, A2, N, A4, A6, K0, dLon0, Eta, Psi, M2, R2, Temp, Psi2;
            
            K0 = 0.9996;

            // The hemisphere is taken from the stored latitude, not from the input, so an offset
            // point is read in the stored position's hemisphere.
            Eta = dLatitude < 0 ? northing - 10000000.0 : northing;     // remove false northing south of the equator
            Psi = easting - 500000;          // remove false easting

            // temp1 is the e1 term of the footpoint-latitude series.
            double temp1 = (1.0 - Math.Sqrt(1.0 - (dE * dE))) / (1.0 + Math.Sqrt(1.0 - (dE * dE)));
            
            R2 = Eta / K0;
            // Temp is the rectifying latitude: arc length divided by a times the same leading
            // coefficient used for U in CalculateUTM.
            Temp = R2 / (dEllipRadius * (1.0 - ((dE * dE) / 4.0) - ((3.0 * Math.Pow(dE, 4.0) / 64.0)) - ((5.0 * Math.Pow(dE, 6)) / 256.0)));

            // Footpoint latitude: the latitude whose meridian arc equals the unscaled northing.
            LatitudeRadians = Temp + ((3.0 * temp1 / 2.0) - (27.0 * temp1 * temp1 * temp1 / 32.0)) * Math.Sin(2.0 * Temp) + (((21.0 * temp1 * temp1 / 16.0) - (55.0 * Math.Pow(temp1, 4.0) / 32.0)) * Math.Sin(4.0 * Temp)) + (151.0 * Math.Pow(temp1, 3.0) / 96.0) * Math.Sin(6.0 * Temp) + (1097.0 * Math.Pow(temp1, 4) / 512.0) * Math.Sin(8.0 * Temp);

            A2 = (dE * dE) / (1.0 - (dE * dE));

            N = dEllipRadius / (Math.Pow(1.0 - (dE * dE) * (Math.Sin(LatitudeRadians) * Math.Sin(LatitudeRadians)), 0.5));

            A4 = Math.Tan(LatitudeRadians) * Math.Tan(LatitudeRadians);
            A6 = (A2 * Math.Pow(Math.Cos(LatitudeRadians), 2.0));

            // M2 is the meridional radius of curvature at the footpoint latitude.
            M2 = dEllipRadius * (1 - (dE * dE)) / Math.Pow(1.0 - ((dE * dE) * Math.Sin(LatitudeRadians) * Math.Sin(LatitudeRadians)), 1.5);
          
            // Easting offset divided by N·K0, giving the small quantity the latitude and longitude
            // series expand in.
            Psi2 = Psi / (N * K0);

            // Latitude is the footpoint latitude less a correction in even powers of Psi2,
            // converted back to degrees.
            latitude = 180.0 / Math.PI * (LatitudeRadians - (N * Math.Tan(LatitudeRadians) / M2) * ((Psi2 * Psi2 / 2.0) - (5.0 + (3.0 * A4) + (10.0 * A6) - (4.0 * A6 * A6) - (9.0 * A2)) * Math.Pow(Psi2, 4.0) / 24.0 + (61.0 + (90.0 * A4) + (298.0 * A6) + (45.0 * A4 * A4) - (252 * A2) - (3.0 * A6 * A6)) * Math.Pow(Psi2, 6.0) / 720.0));

            dLon0 = (Math.PI / 180.0) * (((utmZone - 30) * 6.0) - 3.0);
            // Longitude adds an odd-power series, divided by cos(footpoint latitude), to the
            // zone's central meridian.
            longitude = 180.0 / Math.PI * (dLon0 + (Psi2 - ((1.0 + 2.0 * A4 + A6) * Math.Pow(Psi2, 3.0) / 6.0) + ((5.0 - (2.0 * A6) + (28.0 * A4) - (3.0 * A6 * A6) + (8.0 * A2) + (24.0 * A4 * A4)) * Math.Pow(Psi2, 5.0) / 120.0)) / Math.Cos(LatitudeRadians));
        }
        
        /// <summary>
        /// Same series as the overload, but reads dNorthing, dEasting and utmZone and writes
        /// dLatitude, dLongitude and dCentralMeridian.
        /// </summary>
        private void CalculateLatitudeLongitude()
        {
            double LatitudeRadians, A2, N, A4, A6, dLon0, Psi, M2, R2, Temp, Psi2;
            double K0 = 0.9996;

            Psi = dEasting - 500000;        // remove false easting

            double temp1 = (1.0 - Math.Sqrt(1.0 - (dE * dE))) / (1.0 + Math.Sqrt(1.0 - (dE * dE)));

            R2 = dNorthing / K0;
            Temp = R2 / (dEllipRadius * (1.0 - ((dE * dE) / 4.0) - ((3.0 * Math.Pow(dE, 4.0) / 64.0)) - ((5.0 * Math.Pow(dE, 6)) / 256.0)));

            LatitudeRadians = Temp + ((3.0 * temp1 / 2.0) - (27.0 * temp1 * temp1 * temp1 / 32.0)) * Math.Sin(2.0 * Temp) + (((21.0 * temp1 * temp1 / 16.0) - (55.0 * Math.Pow(temp1, 4.0) / 32.0)) * Math.Sin(4.0 * Temp)) + (151.0 * Math.Pow(temp1, 3.0) / 96.0) * Math.Sin(6.0 * Temp) + (1097.0 * Math.Pow(temp1, 4) / 512.0) * Math.Sin(8.0 * Temp);

            A2 = (dE * dE) / (1.0 - (dE * dE));
            N = dEllipRadius / (Math.Pow(1.0 - (dE * dE) * (Math.Sin(LatitudeRadians) * Math.Sin(LatitudeRadians)), 0.5));

            A4 = Math.Tan(LatitudeRadians) * Math.Tan(LatitudeRadians);
            A6 = (A2 * Math.Pow(Math.Cos(LatitudeRadians), 2.0));
            M2 = dEllipRadius * (1 - (dE * dE)) / Math.Pow(1.0 - ((dE * dE) * Math.Sin(LatitudeRadians) * Math.Sin(LatitudeRadians)), 1.5);            
          
            Psi2 = Psi / (N * K0);

            dLatitude = 180.0 / Math.PI * (LatitudeRadians - (N * Math.Tan(LatitudeRadians) / M2) * ((Psi2 * Psi2 / 2.0) - (5.0 + (3.0 * A4) + (10.0 * A6) - (4.0 * A6 * A6) - (9.0 * A2)) * Math.Pow(Psi2, 4.0) / 24.0 + (61.0 + (90.0 * A4) + (298.0 * A6) + (45.0 * A4 * A4) - (252 * A2) - (3.0 * A6 * A6)) * Math.Pow(Psi2, 6.0) / 720.0));

            // Recorded so that CalculateGridConvergence, run next by the constructor, has a
            // meridian to measure from.
            dCentralMeridian = ((utmZone - 30) * 6.0) - 3.0;
            dLon0 = (Math.PI / 180.0) * (((utmZone - 30) * 6.0) - 3.0);
            dLongitude = 180.0 / Math.PI * (dLon0 + (Psi2 - ((1.0 + 2.0 * A4 + A6) * Math.Pow(Psi2, 3.0) / 6.0) + ((5.0 - (2.0 * A6) + (28.0 * A4) - (3.0 * A6 * A6) + (8.0 * A2) + (24.0 * A4 * A4)) * Math.Pow(Psi2, 5.0) / 120.0)) / Math.Cos(LatitudeRadians));
        }
        private void CalculateGridConvergence()
        {
            // Both values are in degrees, so the result is in degrees.
            double deltaLongitude = dLongitude - dCentralMeridian;
            double rLatitude = dLatitude * Math.PI / 180.0;
            dGridConvergence = deltaLongitude * Math.Sin(rLatitude);
        }

        /// <summary>
        /// xDistance is taken to the right of the bow and yDistance ahead; the out parameters are
        /// longitude then latitude, while the inner call fills them by name in latitude order.
        /// </summary>
        public void CalculateOffsetPositionXY(double vesselTrueHeading, double xDistanceToNewOffset,
            double yDistanceToNewOffset, out double offsetLongitude, out double offsetLatitude)
        {
            // Bearing of the offset clockwise from the bow: x 0, y 10 gives atan2 = π/2 and angle
            // 0 (dead ahead); x 10, y 0 gives angle π/2 (to starboard).
            double angle = Math.PI / 2.0 - Math.Atan2(yDistanceToNewOffset, xDistanceToNewOffset);
          
            double localGridConvergence = dGridConvergence * Math.PI / 180.0;
            double range = Math.Sqrt(xDistanceToNewOffset * xDistanceToNewOffset + yDistanceToNewOffset * yDistanceToNewOffset);
            double theta = (Math.PI * vesselTrueHeading) / 180.0;

            // Heading plus offset bearing minus convergence is a bearing from grid north, so Y1 is
            // the east shift and X1 the north shift; heading 90, angle 0, range 10 gives Y1 10, X1
            // 0.
            double Y1 = Math.Sin(theta + angle - localGridConvergence) * range;
            double X1 = Math.Cos(theta + angle - localGridConvergence) * range;

            CalculateLatitudeLongitude(dEasting + Y1, dNorthing + X1, out offsetLatitude, out offsetLongitude);
        }
        
        /// <summary>
        /// Same as the XY form, but the offset is given directly as a range in metres and a bearing
        /// in degrees clockwise from the bow.
        /// </summary>
        public void CalculateOffsetPositionRB(double vesselTrueHeading, double rangeToTarget,
            double localBearingToTarget, out double offsetLongitude, out double offsetLatitude)
        {
            double angle = (localBearingToTarget * Math.PI) / 180.0;

            /*
             In GPS you use the angle to the north pole which would have
             been inconsistent with the cartesian measure of grid east.
             */

            double localGridConvergence = dGridConvergence * Math.PI / 180.0;
            double theta = (Math.PI * vesselTrueHeading) / 180.0;

            double Y1 = Math.Sin(theta + angle - localGridConvergence) * rangeToTarget;
            double X1 = Math.Cos(theta + angle - localGridConvergence) * rangeToTarget;

            // Shifts are added to the stored grid position, and the sum is converted back with the
            // stored zone.
            CalculateLatitudeLongitude(dEasting + Y1, dNorthing + X1, out offsetLatitude, out offsetLongitude);
        }
    }
}
