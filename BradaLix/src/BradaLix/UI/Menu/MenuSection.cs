/*
 * Base class for menu sections. Each page is a child found by name or index, holding a "Layout"
 * child with a MenuLayout and a "Layout/Content" child. Subclasses override the resize, language,
 * focus and blur hooks and navigate through the shared menu using this section's GameObject name.
 */
using UnityEngine;

namespace BradaLix.UI.Menu
{
    public abstract class MenuSection : MonoBehaviour
    {
        protected PrettyMenu menu
        {
            get { return UserInterface.instance.menu; }
        }
        
        // Constants
        public const string pagePanel = "panel";
        
        public RectTransform GetPage(string name)
        {
            // Find matches a direct child name, or a path separated by slashes.
            return transform.Find(name) as RectTransform;
        }
        
        public RectTransform GetPage(int index)
        {
            return transform.GetChild(index) as RectTransform;
        }
        
        public RectTransform GetPageContent(string name)
        {
            return GetPageContent(GetPage(name));
        }
        
        public RectTransform GetPageContent(int index)
        {
            return GetPageContent(GetPage(index));
        }
        
        public MenuLayout GetPageLayout(string name)
        {
            return GetPageLayout(GetPage(name));
        }
        
        public MenuLayout GetPageLayout(int index)
        {
            return GetPageLayout(GetPage(index));
        }
        
        protected void GoToPage(int page, string mode = "")
        {
            // Opens a page of this section, which the menu identifies by the section's GameObject
            // name.
            menu.Open(name, page, mode);
        }
        
        protected void GoToPage(string page, string mode = "")
        {
            menu.Open(name, page, mode);
        }
        
        public virtual void OnResize(float width, float height) { }
        public virtual void OnLanguageChange(string value) { }
        public virtual void OnFocus(string page) { }
        public virtual void OnBlur(string page) { }
        
        private MenuLayout GetPageLayout(RectTransform page)
        {
            // A missing page yields a null layout rather than an exception.
            if (page != null)
                return page.Find("Layout").GetComponent<MenuLayout>();
            return null;
        }

        private RectTransform GetPageContent(RectTransform page)
        {
            return page.Find("Layout/Content") as RectTransform;
        }
    }
}
