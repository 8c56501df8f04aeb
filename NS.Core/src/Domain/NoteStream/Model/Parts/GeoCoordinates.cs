/*
 * Immutable longitude and latitude pair; being a record, two instances compare equal by value.
 */
namespace NS.Core.Domain.NoteStream.Model.Parts
{
    public record GeoCoordinates(decimal Longitude, decimal Latitude);
}
