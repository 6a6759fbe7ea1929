using System;
using System.Collections;
using GalaSoft.MvvmLight;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using System.Windows;
using IOGuide2.Commands;
using IOGuide2.Messages;
using IOGuide2.Managers;
using IOGuide2.Utilities;

namespace IOGuide2.ViewModel.ViewModels
{
    /// <summary>
    /// 모듈 분류 뷰모델의 기본 형식
    /// </summary>
    public abstract class ModuleExplorerViewModel : ToolViewModelBase
    {
        #region Fields
        /// <summary>
        /// 제품 서비스
        /// </summary>
        protected readonly IProductService _productService;

        private string _searchText;

        private bool _caseSensitive;

        private ISolmetorModule _selectedModule;
        #endregion

        #region Commands
        /// <summary>
        /// 추가 명령
        /// </summary>
        public abstract GestureCommand AddCommand { get; }

        /// <summary>
        /// 추가 명령 실행 가능 여부
        /// </summary>
        protected abstract bool CanExecuteAdd();

        /// <summary>
        /// 추가 명령 실행
        /// </summary>
        protected abstract void OnAddExecuted(object obj);

        /// <summary>
        /// 속성 명령
        /// </summary>
        public GestureCommand PropertyCommand { get; }

        /// <summary>
        /// 사양 명령
        /// </summary>
        public GestureCommand SpecificationCommand { get; }

        /// <summary>
        /// 온라인 문서 명령
        /// </summary>
        public GestureCommand OnlineDocumentCommand { get; }
        #endregion

        #region Properties
        /// <summary>
        /// 검색 상자 placeholder 문자열
        /// </summary>
        public string PlaceHolder { get; protected set; }

        /// <summary>
        /// TreeView에 바인딩될 모델 분류 리스트
        /// </summary>
        public IList ItemsSource { get; protected set; }

        /// <summary>
        /// 검색 필터 메서드
        /// </summary>
        public Predicate<object> SearchFilter { get; }

        /// <summary>
        /// 선택된 모듈
        /// </summary>
        public ISolmetorModule SelectedModule
        {
            get { return _selectedModule; }
            private set => Set(ref _selectedModule, value);
        }
      
        /// <summary>
        /// 검색 문자열
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set => Set(ref _searchText, value);
        }

        /// <summary>
        /// 대소문자 구분 여부
        /// </summary>
        public bool CaseSensitive
        {
            get { return _caseSensitive; }
            set
            {
                if (Set(ref _caseSensitive, value))
                {
                    RaisePropertyChanged(nameof(SearchText));
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// 모듈 분류 뷰모델 생성자
        /// </summary>
        /// <param name="productService">제품 서비스</param>
        /// <param name="paneName">앵커블 패널 이름</param>
        /// <param name="title">제목</param>
        /// <param name="icon">제목 아이콘</param>
        /// <param name="contentId">컨텐츠 아이디</param>
        public ModuleExplorerViewModel(
            IProductService productService, string paneName, string title, string icon, string contentId)
            : base(paneName, title, icon, contentId)
        {
            _productService = productService;
            SearchFilter = OnSearchFilter;
            PropertyCommand = CommandsManager.This.ImportedPropertyCommand.DeriveWithCanExecute(()=> SelectedModule != null);
            SpecificationCommand = CommandsManager.This.SpecificationCommand.DeriveWithCanExecute(() => SelectedModule != null);
            OnlineDocumentCommand = CommandsManager.This.OnlineDocumentCommand.DeriveWithCanExecute(() => SelectedModule?.HasOnlineDoc ?? false);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// TreeView 선택 항목 변경 이벤트 핸들러
        /// </summary>
        /// <param name="sender">TreeView 개체</param>
        /// <param name="e">이벤트 인자</param>
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedModule = e.NewValue as ISolmetorModule;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 항목 검색 필터 메서드
        /// </summary>
        /// <param name="obj">검색 대상 개체</param>
        /// <returns>검색 성공 시 true, 검색 실패 시 false 반환</returns>
        private bool OnSearchFilter(object obj)
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            if (obj is ISolmetorModule m)
            {
                return m.SearchModule(SearchText, CaseSensitive);
            }
            else if (obj is ISeries series)
            {
                return series.SearchSeries(SearchText, CaseSensitive);
            }
            else if (obj is ISeriesCategory cat)
            {
                return cat.SearchSeriesCategory(SearchText, CaseSensitive);
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
