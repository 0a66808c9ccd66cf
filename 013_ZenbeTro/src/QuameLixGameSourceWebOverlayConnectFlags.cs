/*
 * Bit values meant to be OR-combined; Overlay is zero, so it sets no bit.
 */
namespace ZenbeTro {
    
    
    public enum QuameLixGameSourceWebOverlayConnectFlags {
        
        Overlay = 0,
        
        OverlayMixed = 1,
        
        Capture = 2,
        
        SharedMode = 4,
        
        WindowHandle = 8,
    }
}
