// Cookies for the session state: name=value pairs on the page's own site, kept for a number of days.
export function createCookie(name, value, days) {
    const expires = new Date(Date.now() + days * 864e5).toUTCString();
    document.cookie = `${encodeURIComponent(name)}=${encodeURIComponent(value ?? '')}; expires=${expires}; path=/; SameSite=Lax`;
}

export function getCookie(name) {
    const prefix = encodeURIComponent(name) + '=';
    const cookie = document.cookie.split('; ').find(c => c.startsWith(prefix));
    return cookie ? decodeURIComponent(cookie.substring(prefix.length)) : null;
}

export function deleteCookie(name) {
    document.cookie = `${encodeURIComponent(name)}=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/`;
}
