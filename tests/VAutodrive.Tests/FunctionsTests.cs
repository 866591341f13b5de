/*
 * Tests the shared helper functions against the scripted game host. It covers seats and ped
 * creation, blips near the waypoint, deleting far vehicles, sorting by distance, character names
 * and ped types, number helpers, heading math, street and ground probes, vehicle extensions and
 * the location comparer. Entities are reached by their handles, which follow spawn order after the
 * player's ped 1. Several calls run inside ModHost.Capture, which returns what the host printed
 * meanwhile.
 */
using System.Collections.Generic;
using System.Linq;
using Evrilin.GtaV.Common;
using GTA;
using GTA.Math;
using Xunit;

namespace VAutodrive.Tests
{
    /// <summary>
    /// Jobs 24 to 27: CommonFunctions, CommonVectorFunctions, Extensions and LocationComparer.
    /// </summary>
    public class FunctionsTests
    {
        /// <summary>
        /// Plain ILocation for the comparer test; only Id, X and Y are set.
        /// </summary>
        private class Location : ILocation
        {
            public int Id { get; set; }
            public float X { get; set; }
            public float Y { get; set; }
            public float Z { get; set; }
            public string TargetName { get; set; }
        }

        /// <summary>
        /// Looks an entity up in the host's World.Entities by its handle and casts it, so asking
        /// for the wrong type throws InvalidCastException.
        /// </summary>
        private static T Entity<T>(int handle) where T : Entity => (T)World.Entities[handle];

        [Fact]
        public void PedsAreCreatedOnSeatsAndTheFirstFreePassengerSeatIsFound()
        {
            ModHost.Start();
            ModHost.Run("spawn blista 0 0 0", "spawn bmx 0 0 0");
            var car = Entity<Vehicle>(2);

            ModHost.Capture(() =>
            {
                // A vehicle model is not a ped model, so no ped is created and null is returned.
                Assert.Null(CommonFunctions.CreatePedOnSeat(car, -1, new Model("blista")));
                Assert.Same(CommonFunctions.CreatePedOnSeat(car, 0, new Model("s_m_y_cop_01")), CommonFunctions.GetPedOnSeat(car, 0));
                // Seat 0 now holds the cop, so the first free passenger seat is 1.
                Assert.Equal(1, car.GetFreePassengerSeat());
                CommonFunctions.CreateRandomPedOnSeat(car, 1);
                CommonFunctions.CreateRandomPedOnSeat(car, 2);
                CommonFunctions.WarpIntoVehicle(Game.Player.Character, car, -1);
            });

            // With seats -1 to 2 all taken, -3 means no free seat; the bmx and a null vehicle give
            // the same answer.
            Assert.Equal(-3, car.GetFreePassengerSeat());
            Assert.Equal(-3, Entity<Vehicle>(3).GetFreePassengerSeat());
            Assert.Equal(-3, Extensions.GetFreePassengerSeat(null));
            Assert.False(CommonFunctions.IsSeatFree(car, -1));
            Assert.True(Game.Player.Character.IsStittingOnDriversSeat(car));
        }

        [Fact]
        public void BlipsAtTheWaypointAreFoundWithinFiveMeters()
        {
            ModHost.Start();
            // Without a waypoint the call returns false and a null list.
            Assert.False(CommonFunctions.GetBlipsAtWaypoint(out var none));
            Assert.Null(none);

            ModHost.Run("waypoint 100 0 0");
            // With only the waypoint, it returns false, but the list holds the waypoint itself.
            Assert.False(CommonFunctions.GetBlipsAtWaypoint(out var waypointOnly));
            Assert.Equal(new[] { CommonFunctions.GetWaypoint() }, waypointOnly.ToArray());

            // Blips 4 m and 6 m from the waypoint: only the first lies within five meters, and it
            // takes the waypoint's place in the result.
            ModHost.Capture(() => World.CreateBlip(new Vector3(104, 0, 0)));
            ModHost.Capture(() => World.CreateBlip(new Vector3(106, 0, 0)));
            Assert.True(CommonFunctions.GetBlipsAtWaypoint(out var blips));
            Assert.Equal(new Vector3(104, 0, 0), blips.Single().Position);
        }

        [Fact]
        public void VehicleIsDeletedOnlyOffScreenAndBeyondThePerimeter()
        {
            ModHost.Start();
            // Vehicle 2 stands 60 m out; vehicle 3 stands 150 m out with ped 4 seated as its
            // driver.
            ModHost.Run("spawn blista 60 0 0", "spawn blista 150 0 0", "spawn a_m_y_hipster_01 150 0 0", "seat 4 3 -1");

            var output = ModHost.Capture(() =>
            {
                Assert.False(CommonFunctions.DeleteWhenOffScreen(Entity<Vehicle>(2), Vector3.Zero, 50f));
                // Vehicle 3 at 150 m is inside a 200 m perimeter and stays; with 50 m and its
                // driver passed in, both vehicle and driver are deleted.
                Assert.False(CommonFunctions.DeleteWhenOffScreen(Entity<Vehicle>(3), Vector3.Zero, 200f));
                Assert.True(CommonFunctions.DeleteWhenOffScreen(Entity<Vehicle>(3), Vector3.Zero, Entity<Ped>(4), 50f));
            });

            Assert.Contains("deleted: ped 4", output);
            Assert.Contains("deleted: vehicle 3", output);
            Assert.True(CommonFunctions.VehicleExists(Entity<Vehicle>(2)));
            Assert.False(CommonFunctions.PedExists(null));
        }

        [Fact]
        public void PedsAreSortedNearestFirst()
        {
            ModHost.Start();
            ModHost.Run("spawn a_m_y_hipster_01 30 0 0", "spawn a_m_y_hipster_01 10 0 0", "spawn a_m_y_hipster_01 20 0 0");

            var sorted = CommonFunctions.SortFoundPedsByDistance(new[] { Entity<Ped>(2), Entity<Ped>(3), Entity<Ped>(4) }, Vector3.Zero);

            // Handles 2, 3 and 4 stand at 30, 10 and 20 m, so nearest first gives 3, 4, 2, and an
            // empty list stays empty.
            Assert.Equal(new[] { 3, 4, 2 }, sorted.Select(ped => ped.Handle).ToArray());
            Assert.Empty(CommonFunctions.SortFoundPedsByDistance(new List<Ped>(), Vector3.Zero));
        }

        [Fact]
        public void CharacterNamesAndPedTypesFollowTheModels()
        {
            ModHost.Start();
            ModHost.Run("spawn s_m_y_cop_01 0 0 0");

            Assert.Equal("Franklin Clinton", CommonFunctions.GetCharacterNameFromHash((int)Characters.Franklin));
            // An unknown hash gives an empty name, and a null ped gives PedType.None.
            Assert.Equal(string.Empty, CommonFunctions.GetCharacterNameFromHash(1));
            Assert.Equal(PedType.Player, CommonFunctions.GetPedType(Game.Player.Character));
            Assert.Equal(PedType.Cop, CommonFunctions.GetPedType(Entity<Ped>(2)));
            Assert.Equal(PedType.None, CommonFunctions.GetPedType(null));
        }

        [Fact]
        public void NumbersAreRoundedAndDrawnInTheirRange()
        {
            // Halves round up: 13 goes down to 10, while 15 and 17 go up to 20.
            Assert.Equal(20, CommonFunctions.RoundToFactor(17, 10));
            Assert.Equal(10, CommonFunctions.RoundToFactor(13, 10));
            Assert.Equal(20, CommonFunctions.RoundToFactor(15, 10));
            // A range of 0 returns the base 5; 200 draws with a range of 10 all stay within 5 to
            // 15.
            Assert.Equal(5, CommonFunctions.GetRandomIntegerNumber(5, 0));
            var drawn = Enumerable.Range(0, 200).Select(i => CommonFunctions.GetRandomIntegerNumber(5, 10)).ToList();
            Assert.All(drawn, number => Assert.InRange(number, 5, 15));
            Assert.Equal(10f, CommonFunctions.CorrectedSpeed(22f), 3);
        }

        [Fact]
        public void HeadingsAndDirectionsFollowTheGamesConvention()
        {
            var vectors = new CommonVectorFunctions();

            // East (+X) is heading 270 and north (+Y) is 0, so headings turn counterclockwise from
            // north; a rotation of 90 about Z points to -X.
            Assert.Equal(270f, vectors.LineToHeading(Vector3.Zero, new Vector3(1, 0, 0)));
            Assert.Equal(0f, vectors.DirectionToHeading(new Vector3(0, 1, 0)));
            var direction = vectors.RotationToDirection(new Vector3(0, 0, 90));
            Assert.Equal(-1f, direction.X, 3);
            Assert.Equal(0f, direction.Y, 3);
        }

        [Fact]
        public void ScanAreaAcceptsHeadingsOnBothSidesOfNorth()
        {
            var vectors = new CommonVectorFunctions();
            // North-facing area with 20 degrees of tolerance and a 50 m reach.
            var area = new ScanArea { GeneralScanAreaDirection = new Vector3(0, 1, 0), HeadingTolerance = 20, MaximumDistance = 50, StartPosition = Vector3.Zero };

            // (-1, 10) and (1, 10) lie a few degrees either side of north, one just above 0 and
            // one just below 360, and both must count; (10, 1) points nearly east and (0, 60) lies
            // beyond 50 m.
            Assert.True(vectors.TargetPositionIsWithinArea(new Vector3(-1, 10, 0), area));
            Assert.True(vectors.TargetPositionIsWithinArea(new Vector3(1, 10, 0), area));
            Assert.False(vectors.TargetPositionIsWithinArea(new Vector3(10, 1, 0), area));
            Assert.False(vectors.TargetPositionIsWithinArea(new Vector3(0, 60, 0), area));
        }

        [Fact]
        public void NextStreetPositionSkipsOccupiedNodes()
        {
            ModHost.Start();

            // From 40 m off the street the nearest node (300, 0, 0) is returned; once a car stands
            // on it, another node on the same line Y = 0 is chosen.
            Assert.Equal(new Vector3(300, 0, 0), CommonVectorFunctions.GetNextPositionOnStreet(new Vector3(300, 40, 0)));
            ModHost.Run("spawn blista 300 0 0");
            Assert.Equal(0f, CommonVectorFunctions.GetNextPositionOnStreet(new Vector3(300, 40, 0)).Y);
            Assert.NotEqual(300f, CommonVectorFunctions.GetNextPositionOnStreet(new Vector3(300, 40, 0)).X);
        }

        [Fact]
        public void GroundWaterAndDepthAreProbed()
        {
            ModHost.Start();
            var sea = new Vector3(-4000, 0, 50);
            var land = new Vector3(100, 0, 50);

            // Off the coast at -4000 the ground lies at -20 under water at 0; inland at 100 the
            // ground lies at 0 and the water probe returns -500. In both cases the depth is ground
            // height minus water height: -20 - 0 = -20 and 0 - (-500) = 500.
            ModHost.Capture(() =>
            {
                Assert.Equal(-20f, sea.ForceGroundZ().Z);
                Assert.Equal(0f, sea.ForceWaterZ().Z);
                Assert.Equal(-20f, sea.ForceWaterDepth());
                Assert.Equal(0f, land.ForceGroundZ().Z);
                Assert.Equal(-500f, land.ForceWaterZ().Z);
                Assert.Equal(500f, land.ForceWaterDepth());
            });
            // ToGround gives the same sea-floor height as ForceGroundZ.
            Assert.Equal(-20f, sea.ToGround().Z);
        }

        [Fact]
        public void ExtensionsReadStreetsModelsAndMissionFlags()
        {
            ModHost.Start();
            // Vehicle 2 is the dodo and vehicle 3 the blista, so only 3 counts as a ground
            // vehicle.
            ModHost.Run("spawn dodo 0 0 0", "spawn blista 0 0 0");

            Assert.Equal("Street 100", new Vector3(5, 130, 0).GetStreetNameAtPosition());
            Assert.True(Entity<Vehicle>(3).Model.IsGroundVehicle());
            Assert.False(Entity<Vehicle>(2).Model.IsGroundVehicle());
            Entity<Vehicle>(3).SetRequiredForMission(true);
            Assert.True(Entity<Vehicle>(3).IsRequiredForMission());
        }

        [Fact]
        public void LocationsAreComparedNearestFirst()
        {
            // Distances from the origin are 30, 10 and 20, so sorting gives 2, 3, 1.
            var locations = new List<ILocation> { new Location { Id = 1, X = 30 }, new Location { Id = 2, X = -10 }, new Location { Id = 3, Y = 20 } };

            locations.Sort(new LocationComparer(Vector3.Zero));

            Assert.Equal(new[] { 2, 3, 1 }, locations.Select(location => location.Id).ToArray());
            // A null location sorts before any real one.
            Assert.Equal(-1, new LocationComparer(Vector3.Zero).Compare(null, locations[0]));
        }
    }
}
