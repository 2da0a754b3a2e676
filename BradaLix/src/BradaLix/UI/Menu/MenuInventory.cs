/*
 * Fills the inventory section's two pages from current game state. The main panel shows a cargo
 * entry plus one row per gadget with a positive balance. The cargo page shows a two-column grid of
 * mineral buttons sized to the window. Each row's GameObject name holds its gadget slug or mineral
 * key, which the click handlers read back to use or drop one unit, updating the row and removing
 * it when its count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BradaLix.MachineParts;

namespace BradaLix.UI.Menu
{
    public sealed class MenuInventory : MenuSection
    {
        /// <summary>
        /// Name of the child page that holds the cargo grid, used with GetPage, GetPageLayout and
        /// GoToPage.
        /// </summary>
        public const string pageCargo = "cargo";
        
        [SerializeField] private RectTransform mineralButtonPrefab;

        [SerializeField] private Progress cargoCapacityProgress;

        public override void OnLanguageChange(string value)
        {
            // Only the cargo page's capacity label is relocalized here; the other texts are set
            // each time OnFocus rebuilds the pages.
            var page = GetPage(MenuInventory.pageCargo);
            var label = page.Find("Capacity/Label").GetComponent<Text>();
            label.text = Localization.Get("cargo_capacity");
        }
        
        public override void OnFocus(string page)
        {
            var layout = GetPageLayout(page);
            switch (page)
            {
                case MenuSection.pagePanel:
                    
                    // Populate the list of gadgets which can be used during the currrent dive 
                    var panel = layout as VBox;
                    // The MyCargo button is looked up after this call, so it must still be present
                    // after EmptyContent(2).
                    panel.EmptyContent(2);
                    
                    // Add cargo button
                    var cargo = Machine.equipped.cargo;
                    var isCargoEmpty = cargo.length <= 0;
                    var cargoButton = layout.content.Find("MyCargo").GetComponent<MenuButton>();
                    cargoButton.SetTitle(isCargoEmpty ? Localization.Get("inventory_cargo_empty") : Localization.Get("inventory_cargo"));
                    // An empty cargo gets the empty title and has navigation turned off;
                    // OnCargoClick also refuses to open an empty cargo.
                    cargoButton.SetNavigation(!isCargoEmpty);
                    
                    // Add gadgets as listed
                    foreach (var kvp in Collections.Gadgets.models)
                    {
                        var slug = kvp.Key;
                        var balance = Collections.Gadgets.instance.GetBalance(slug);
                        
                        if (balance < 1) continue;
                        
                        var icon = ResourceLoader.Sprite("Gadgets/" + slug);
                        var title = Collections.Gadgets.GetTitle(slug);
                        var description = Collections.Gadgets.GetDescription(slug);
                        
                        // Named by slug alone, which OnGadgetClick reads back through
                        // element.name.
                        var element = menu.CreateProgress(slug);
                        element.SetMargins(0.0f, 0.0f, 21.0f);
                        element.SetText(title, description);
                        element.SetIcon(icon, 40.0f, -1.0f);
                        element.SetButton(Localization.Get("gadget_use"));
                        element.AddButtonListener(this.OnGadgetClick);
                        UpdateGadget(element, balance, false);
                        
                        panel.Insert(element.rectTransform);
                    }
                    
                    panel.Calculate();
                    break;
                    
                case MenuInventory.pageCargo:
                    
                    // Populate the grid with cargo contents
                    var cargopage = layout as VBox;
                    cargopage.EmptyContent(0);
                    
                    // Export(true) yields the mineral keys, and Cargo.Parse splits each key into a
                    // nature and a sort for the title and sprite lookups.
                    var minerals = Machine.equipped.cargo.Export(true);
                    foreach (var s in minerals)
                    {
                        var nature = string.Empty;
                        var sort = 0;
                        Cargo.Parse(s, out nature, out sort);
                        
                        var length = Machine.equipped.cargo.GetLength(s);
                        var mineralTitle = Collections.Tiles.GetMineralTitle(nature, sort);
                        var mineralIcon = Collections.Tiles.GetSprite(nature, sort);
                        
                        // The button is named by the key s, so OnCargoItemClick can query and drop
                        // that mineral.
                        var instance = Utils.Instantiate(mineralButtonPrefab, s, this.transform).GetComponent<MenuMineralButton>();
                        instance.SetTitle(mineralTitle);
                        instance.SetIcon(mineralIcon);
                        instance.SetButtonLabel(Localization.Get("cargo_drop"));
                        instance.AddButtonListener(OnCargoItemClick);
                        UpdateCargoItem(instance, length);
                        
                        cargopage.Insert(instance.rectTransform, -1, false);
                    }

                    // Change the grid layout dinamically depending on the window size
                    var gridLayout = cargopage.content.GetComponent<GridLayoutGroup>();
                    // Each of the two columns gets half the window width less 24. Cells are capped
                    // at 240 wide and the excess goes into horizontal spacing: a width of 600
                    // gives 276, so spacing becomes 52 and cells 240, while a width of 400 gives
                    // 176-wide cells and leaves spacing unchanged.
                    float gridCellSize = Window.width / 2.0f - 24.0f;
                    if (gridCellSize > 240.0f)
                    {
                        gridLayout.spacing = new Vector2(gridCellSize - 224.0f, gridLayout.spacing.y);
                        gridCellSize = 240.0f;
                    }
                    // Cells are 116 high. The content height below counts ceil(n / 2) rows at 140
                    // each plus 32, so 5 minerals need 3 rows and 452 units.
                    gridLayout.cellSize = new Vector2(gridCellSize, 116.0f);
                    
                    // Resize cargo list content to content's height
                    cargopage.SetContentHeight(Mathf.Ceil(minerals.Length / 2.0f) * 140.0f + 32.0f);
                    
                    UpdateCargoProgress(true);
                    break;
            }
            
            // The toolbar key is this GameObject's name, an underscore, then the page.
            UserInterface.instance.menu.SetToolbar(Localization.Get(this.name + "_" + page), true);
        }

        /// <summary>
        /// Opens the cargo page with the "right" transition, but only when the cargo holds
        /// something.
        /// </summary>
        public void OnCargoClick()
        {
            if (Machine.equipped.cargo.length > 0)
                GoToPage(MenuInventory.pageCargo, "right");
        }

        private void OnCargoItemClick(MenuMineralButton element)
        {
            var mineralName = element.name;
            var mineralLength = Machine.equipped.cargo.GetLength(mineralName);
            
            // The post-decrement tests the old count and leaves the count after dropping one: 3
            // becomes 2 in the row title, and 1 becomes 0, which fades the row out. The capacity
            // bar updates even when nothing was dropped.
            if (mineralLength-- > 0)
            {
                Machine.equipped.cargo.Drop(mineralName, 1);
                UpdateCargoItem(element, mineralLength);
            }

            UpdateCargoProgress(true);
        }

        private void OnGadgetClick(MenuProgress element)
        {
            var slug = element.name;
            var balance = Collections.Gadgets.instance.GetBalance(slug);
            
            // Follows the same post-decrement rule as cargo, so the balance passed on is the one
            // after use. The menu hides and the row updates only when Human.UseGadget returns
            // true.
            if (balance-- > 0)
            {
                bool usable = Human.UseGadget(slug);
                if (usable)
                {
                    UserInterface.instance.menu.Hide();
                    UpdateGadget(element, balance, true);
                }
            }
        }
        
        private void UpdateCargoProgress(bool animate)
        {
            cargoCapacityProgress.SetFill(Machine.equipped.cargo.filling, animate);
        }
        
        /// <summary>
        /// Replaces any existing " x N" suffix so counts do not pile up, turning "Title x 3" into
        /// "Title x 2". At zero the button fades, the grid height is recomputed from the remaining
        /// cargo, and the menu escapes when the page has at most one child. That check runs before
        /// Destroy, so the fading button is still counted.
        /// </summary>
        private void UpdateCargoItem(MenuMineralButton element, int length)
        {
            if (length > 0)
            {
                var text = element.GetTitle();
                var indexOf = text.IndexOf(" x ");
                if (indexOf >= 0)
                {
                    text = text.Substring(0, indexOf);
                }
                text = text + " x " + length;
                element.SetTitle(text);
            }
            else
            {
                element.FadeOut(() => {
                    var panel = GetPageLayout(MenuInventory.pageCargo) as VBox;
                    panel.SetContentHeight(Mathf.Ceil(Machine.equipped.cargo.Export(true).Length / 2.0f) * 140.0f + 32.0f);

                    // Return to main section if content is empty
                    if (panel.childCount <= 1)
                        UserInterface.instance.menu.Escape();
                    
                    Destroy(element.gameObject);
                });
            }
        }
        
        /// <summary>
        /// A positive balance shows a formatted label and fills the bar as balance over
        /// Human.gadgetsCapacity. At zero the row slides out and the panel layout is recalculated
        /// after the row is destroyed.
        /// </summary>
        private void UpdateGadget(MenuProgress element, int balance, bool animate)
        {
            if (balance > 0)
            {
                var capacity = Human.gadgetsCapacity;
                var value = string.Format(Localization.Get("gadget_balance"), balance);
                element.SetLabel(value);
                element.SetProgressValue(balance, capacity, animate);
            }
            else
            {
                element.SlideOut(() =>
                {
                    var layout = GetPageLayout(MenuSection.pagePanel);
                    
                    Destroy(element.gameObject);
                    layout.Calculate(false);
                });
            }
        }
    }
}
