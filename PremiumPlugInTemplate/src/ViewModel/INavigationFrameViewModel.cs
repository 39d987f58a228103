/*
 * Contract for the navigation frame. It registers view models under names as NavigationFrameModel
 * entries and attaches group elements as sub-entries. It switches between the start or first page,
 * an article page, the configurator with a strip selected, an article list and picture search. An
 * article page can be opened from an Article, with an equipment id, or with a Structure.Article.
 * Registered view models can be cleared or refreshed.
 */
using System.Collections.Generic;
using Dial.PlugInComponents.Model;
using PremiumPlugInTemplate.Model;

namespace PremiumPlugInTemplate.ViewModel
{
    public interface INavigationFrameViewModel
    {
        void LoadSubMenuViewModel(NavigationFrameModel selectedItem);

        NavigationFrameModel AddViewModel(ViewModelBase view, string name);
        void AddSubElementsToNavigationFrameModel(List<GroupElement> subMenuElements, NavigationFrameModel navigationFrameModel);

        void LoadFirst();

        void LoadStartPage();

        void LoadArticlePageViewModel(Article article);
        void LoadArticlePageViewModel(Article article, int selectedEquipmentId);
        void LoadArticlePageViewModel(Article article, Structure.Article structureArticle);

        void LoadConfiguratorAndSelectStrip(int articleId);

        void ShowArticles(List<Article> articles);

        NavigationFrameModel GetPictureSearchNavigationFrameModel();

		void ClearViewModels();
		void RefreshViewModels();
	}
}
