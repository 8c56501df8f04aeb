// The device's position from the browser, as GeoCoordinates (longitude, latitude).
export function GetCoordinates() {
    return new Promise((resolve, reject) =>
        navigator.geolocation.getCurrentPosition(
            p => resolve({ longitude: p.coords.longitude, latitude: p.coords.latitude }),
            e => reject(e.message)));
}
