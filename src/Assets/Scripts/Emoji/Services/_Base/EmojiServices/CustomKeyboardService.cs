// Stand-in for the native custom-keyboard plugin: keeps the stickers and manifests written to it (see DESIGN.md).
using System.Collections.Generic;

namespace QuameVio.ServerService
{
    public class CustomKeyboardService : ICustomKeyboard, IService
    {
        private readonly Dictionary<string, byte[]> m_images = new Dictionary<string, byte[]>();
        private List<string> m_manifest = new List<string>();
        private List<string> m_animatedManifest = new List<string>();

        public bool HasThisImage(string stickerName, bool isAnimated, bool isRalrenor)
        {
            return m_images.ContainsKey(stickerName);
        }

        public void WriteImageToDefaults(int length, byte[] bytes, string stickerName, bool isAnimated, bool isRalrenor)
        {
            m_images[stickerName] = bytes;
        }

        public void SetManifestList(List<string> stickerNames, bool isRalrenor)
        {
            m_manifest = new List<string>(stickerNames);
        }

        public void SetAnimatedManifestList(List<string> stickerNames, bool isRalrenor)
        {
            m_animatedManifest = new List<string>(stickerNames);
        }
    }
}
