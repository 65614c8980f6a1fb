using DaldeVio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WindowsSystem;

namespace MimeVex
{
    /// <summary>
    /// Category editor window. It lists main categories, each followed by its sub-categories and an
    /// "ADD" item, and a final "ADD" item for a new main category.
    /// </summary>
    public class WindowCategories : WindowsSystem.Window
    {

        /// <summary> Reference vers le parent WindowsSystem.Window du gameobject </summary>
        private static WindowsSystem.Window mBase;

        // parent des items categorie_item
        public static GameObject mContent;

        private void Start()
        {
            if (mBase != null)
            {
                Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
                return;
            }

            base.Start();

            mBase = this;
            Init();
        }

        private void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Initialisation de la liste des categories
        /// </summary>
        public static void Init()
        {
            // mContent serves as the "already initialised" flag, so the first list build happens
            // once through Init. Later rebuilds go through Refresh.
            if (mContent != null) return;

            mContent = mBase.mRoot.transform.Find("Window/Part2/Scroll View/Viewport/Content/Layout").gameObject;
            Refresh();
        }

        public static void Refresh()
        {
            while (mContent.transform.childCount > 0) GameObject.DestroyImmediate(mContent.transform.GetChild(0).gameObject);

            // Pour chaque categorie principales ...
            foreach (KeyValuePair<string, Categorie> cat1 in CategoriesManager.mMainCategoriesList)
            {
                // Ajoute le bouton de la categorie principale à la liste sous forme d'item
                AddItemUI(cat1.Value, 0);

                // Pour chaque sous categories de categorie principale ...
                var cat = cat1.Value;
                // Only one level of children is listed. Deeper sub-categories are not shown.
                foreach (KeyValuePair<string, Categorie> cat2 in cat.mChilds)
                {
                    // Ajoute cette sous categorie à la liste sous forme d'item
                    AddItemUI(cat2.Value, 1);
                }

                // Ajoute l'item "ADD" afin de pouvoir ajouter une sous categorie dans cette categorie principale
                AddItemUI_AddButton(cat, 1);
            }

            // Ajoute l'item "ADD" afin de pouvoir ajouter une categorie principale
            AddItemUI_AddButton(null, 0);
        }


        /// <summary>
        /// Ajoute un item dans la liste à partir d'un modele "CategorieItem"
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="decallage"></param>
        public static void AddItemUI(Categorie cat, int decallage)
        {
            // The prefab is loaded from Resources on every call. A missing "Prefabs/CategorieItem"
            // makes Instantiate fail.
            GameObject item = Instantiate(Resources.Load<GameObject>("Prefabs/CategorieItem"));
            item.transform.SetParent(mContent.transform);
            // Items keep the iteration order of the dictionaries, since each new one goes last.
            item.transform.SetAsLastSibling();
            UITools.ResetScale(item, true);

            // Indent is 20 units per level. For example, decallage 1 gives a minWidth of 20 for a
            // sub-category and 0 for a main category.
            item.transform.Find("Decallage").GetComponent<LayoutElement>().minWidth = 20 * decallage;
            item.transform.Find("Text").GetComponent<Text>().text = cat.mLabel;

            item.transform.Find("Button_Supp").GetComponent<Button>().onClick.AddListener(() =>
            {
                // The lambda captures cat. After a delete or an edit the whole list is rebuilt,
                // which drops these buttons and their listeners.
                EventsManagerEditeur.OnSuppCategorie(cat, () => { Refresh(); });
            });

            item.transform.Find("Button_Edit").GetComponent<Button>().onClick.AddListener(() =>
            {
                EventsManagerEditeur.OnEditCategorie(cat, (bool done) => { Refresh(); });
            });


        }


        /// <summary>
        /// Ajoute un item "ADD" dans la liste pour ajouter respectivement une categorie principale ou une sous categorie
        /// </summary>
        /// <param name="parent_cat"></param>
        /// <param name="decallage"></param>
        public static void AddItemUI_AddButton(Categorie parent_cat, int decallage)
        {
            GameObject item = Instantiate(Resources.Load<GameObject>("Prefabs/CategorieItem_Add"));
            item.transform.SetParent(mContent.transform);
            UITools.ResetScale(item, true);

            item.transform.Find("Decallage").GetComponent<LayoutElement>().minWidth = 20 * decallage;

            item.transform.Find("Button_Add").GetComponent<Button>().onClick.AddListener(() =>
            {
                // A null parent_cat means "add a main category". Refresh runs whether or not the
                // add succeeded.
                DaldeVio.EventsManagerEditeur.OnAddCategorie(parent_cat, (bool done) => { Refresh(); });
            });
        }









        /// <summary>
        /// Reset 
        /// </summary>
        public static void Reset()
        {

        }

        /// <summary>
        /// Open.
        /// </summary>
        /// <param name="cb">Callback.</param>
        public static void Open(System.Action cb)
        {
            Init();

            mBase.Open(cb, 0.3f);
            // The list is rebuilt after Open has started, so categories changed while the window
            // was closed appear. On the first Open, Init has already built it once.
            Refresh();
        }

        /// <summary>
        /// Close.
        /// </summary>
        /// <param name="cb">Callback.</param>
        public static void Close(System.Action cb = null)
        {
            mBase.Close(cb, 0.3f);
        }

        /// <summary>
        /// Show.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show.</param>
        public static void Show(bool show)
        {
            mBase.Show(show);
        }

    }

}
