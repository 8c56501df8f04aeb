// Stand-in for BlazorCurrentDevice: the orientation and kind of the device, from the browser.
export function portrait() {
    return window.matchMedia('(orientation: portrait)').matches;
}

export function mobile() {
    return /Mobi|Android|iPhone|iPad|iPod/i.test(navigator.userAgent);
}
