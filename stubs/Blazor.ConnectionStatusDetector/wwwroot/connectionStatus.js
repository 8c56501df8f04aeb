// Stand-in for Blazor.ConnectionStatusDetector: reports navigator.onLine and every change of it.
export function watch(dotnetRef) {
    const report = () => dotnetRef.invokeMethodAsync('OnStatusChanged', navigator.onLine);
    window.addEventListener('online', report);
    window.addEventListener('offline', report);
    return navigator.onLine;
}
