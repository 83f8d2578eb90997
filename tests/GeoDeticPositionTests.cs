/*
 * Checks GeoDeticPosition conversions between latitude/longitude and UTM zone, northing and
 * easting, and the offset positions it computes from a heading and a distance. Expected values are
 * fixed numbers, compared within the tolerance given as each assertion's third argument. One
 * position is converted both ways, and an object built from grid values must give the same offsets
 * as one built from degrees.
 */
using System;
using Xunit;

namespace LanlaZo.Tests
{
	public class GeoDeticPositionTests
	{
		[Fact]
		public void LatitudeLongitudeBecomeUtm()
		{
			double northing, easting;
			int zone;
			GeoDeticPosition p = new GeoDeticPosition(45.5, -122.5);
			p.GetNorthingEasting(out northing, out easting);
			p.GetZone(out zone);
			Assert.Equal(10, zone);
			Assert.Equal(539063.39, easting, 0.1);
			Assert.Equal(5038618.08, northing, 0.1);

			// -125.9 lies 0.1° inside the west edge of zone 10 (126°W to 120°W), so the object
			// keeps its zone and the easting falls far below the 500000 m of the central meridian.
			p.UpdateGeodeticPosition(45.5, -125.9);
			p.GetNorthingEasting(out northing, out easting);
			Assert.Equal(273433.848, easting, 0.1);
			Assert.Equal(5042587.861, northing, 0.1);
		}

		[Fact]
		public void UtmAtTheZoneEdgeBecomesLatitudeLongitude()
		{
			double latitude, longitude;
			// The zone, northing and easting are the output of the second conversion above, so
			// this reverses it.
			new GeoDeticPosition(10, 5042587.861, 273433.848).GetLatitudeLongitude(out latitude, out longitude);
			Assert.Equal(45.5, latitude, 1e-6);
			Assert.Equal(-125.9, longitude, 1e-6);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void OffsetsFollowTheTrueHeading(bool fromGrid)
		{
			// These grid values are the ones the first test gets for 45.5, -122.5, so both
			// branches must give the same offsets.
			GeoDeticPosition p = fromGrid ? new GeoDeticPosition(10, 5038618.077, 539063.392) : new GeoDeticPosition(45.5, -122.5);
			double longitude, latitude;

			// Heading 0 moves the point north by about 0.009° of latitude and leaves the longitude
			// as it is.
			p.CalculateOffsetPositionXY(0, 0, 1000, out longitude, out latitude);
			Assert.Equal(45.5089975, latitude, 1e-5);
			Assert.Equal(-122.5, longitude, 1e-5);

			p.CalculateOffsetPositionXY(90, 0, 1000, out longitude, out latitude);
			Assert.Equal(45.4999993, latitude, 1e-5);
			Assert.Equal(-122.4872054, longitude, 1e-5);

			// The range-and-bearing form with bearing 90 must land on the same point as the offset
			// form above with heading 90.
			p.CalculateOffsetPositionRB(0, 1000, 90, out longitude, out latitude);
			Assert.Equal(45.4999993, latitude, 1e-5);
			Assert.Equal(-122.4872054, longitude, 1e-5);
		}

		[Fact]
		public void AnOffsetSouthOfTheEquatorStaysSouth()
		{
			double longitude, latitude;
			// Moving north from -33.3 makes the latitude less negative, -33.2909837, and it must
			// not flip sign.
			new GeoDeticPosition(-33.3, -121.1).CalculateOffsetPositionXY(0, 0, 1000, out longitude, out latitude);
			Assert.Equal(-33.2909837, latitude, 1e-5);
			Assert.Equal(-121.1, longitude, 1e-5);
		}
	}
}
