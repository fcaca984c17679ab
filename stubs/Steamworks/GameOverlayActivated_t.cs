// Stand-in for Steamworks.NET's GameOverlayActivated_t: posted when the Steam overlay opens or closes
// (never, here, since Steam is not running). m_bActive is nonzero while the overlay shows.
namespace Steamworks {
    public struct GameOverlayActivated_t {
        public byte m_bActive;
    }
}
