#pragma warning disable 1591

namespace SellOutApp.Droid {
	
	
	public partial class Resource {
		
		public class Styleable {
			
			static Styleable() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
            
			
			public static int[] ActionBar = new int[] {
						0x7f030049,
						0x7f03004a,
						0x7f03004b,
						0x7f0300b6,
						0x7f0300b7,
						0x7f0300b8,
						0x7f0300b9,
						0x7f0300ba,
						0x7f0300bb,
						0x7f0300d3,
						0x7f0300df,
						0x7f0300e0,
						0x7f0300f0,
						0x7f030130,
						0x7f030135,
						0x7f03013a,
						0x7f03013b,
						0x7f03013d,
						0x7f030147,
						0x7f030151,
						0x7f0301ab,
						0x7f0301cc,
						0x7f0301ee,
						0x7f0301f2,
						0x7f0301f3,
						0x7f03022f,
						0x7f030232,
						0x7f03027b,
						0x7f030285};
			
			public static int[] ActionBarLayout = new int[] {
						0x010100b3};
			
			public static int[] ActionMenuItemView = new int[] {
						0x0101013f};
			
			public static int[] ActionMenuView = new int[] {
						-1};
			
			public static int[] ActionMode = new int[] {
						0x7f030049,
						0x7f03004a,
						0x7f03009d,
						0x7f030130,
						0x7f030232,
						0x7f030285};
			
			public static int[] ActivityChooserView = new int[] {
						0x7f0300f5,
						0x7f030148};
			
			public static int[] AlertDialog = new int[] {
						0x010100f2,
						0x7f03006e,
						0x7f03006f,
						0x7f0301a2,
						0x7f0301a3,
						0x7f0301c9,
						0x7f030215,
						0x7f030216};
			
			public static int[] AnimatedStateListDrawableCompat = new int[] {
						0x0101011c,
						0x01010194,
						0x01010195,
						0x01010196,
						0x0101030c,
						0x0101030d};
			
			public static int[] AnimatedStateListDrawableItem = new int[] {
						0x010100d0,
						0x01010199};
			
			public static int[] AnimatedStateListDrawableTransition = new int[] {
						0x01010199,
						0x01010449,
						0x0101044a,
						0x0101044b};
			
			public static int[] AppBarLayout = new int[] {
						0x010100d4,
						0x0101048f,
						0x01010540,
						0x7f0300f0,
						0x7f0300f6,
						0x7f03019c};
			
			public static int[] AppBarLayoutStates = new int[] {
						0x7f030225,
						0x7f030226,
						0x7f030227,
						0x7f030228};
			
			public static int[] AppBarLayout_Layout = new int[] {
						0x7f03019a,
						0x7f03019b};
			
			public static int[] AppCompatImageView = new int[] {
						0x01010119,
						0x7f030221,
						0x7f030279,
						0x7f03027a};
			
			public static int[] AppCompatSeekBar = new int[] {
						0x01010142,
						0x7f030276,
						0x7f030277,
						0x7f030278};
			
			public static int[] AppCompatTextHelper = new int[] {
						0x01010034,
						0x0101016d,
						0x0101016e,
						0x0101016f,
						0x01010170,
						0x01010392,
						0x01010393};
			
			public static int[] AppCompatTextView = new int[] {
						0x01010034,
						0x7f030043,
						0x7f030044,
						0x7f030045,
						0x7f030046,
						0x7f030047,
						0x7f030109,
						0x7f03011f,
						0x7f03015a,
						0x7f03019e,
						0x7f030256};
			
			public static int[] AppCompatTheme = new int[] {
						0x01010057,
						0x010100ae,
						0x7f030006,
						0x7f030007,
						0x7f030008,
						0x7f030009,
						0x7f03000a,
						0x7f03000b,
						0x7f03000c,
						0x7f03000d,
						0x7f03000e,
						0x7f03000f,
						0x7f030010,
						0x7f030011,
						0x7f030012,
						0x7f030014,
						0x7f030015,
						0x7f030016,
						0x7f030017,
						0x7f030018,
						0x7f030019,
						0x7f03001a,
						0x7f03001b,
						0x7f03001c,
						0x7f03001d,
						0x7f03001e,
						0x7f03001f,
						0x7f030020,
						0x7f030021,
						0x7f030022,
						0x7f030023,
						0x7f030024,
						0x7f030027,
						0x7f030034,
						0x7f030035,
						0x7f030036,
						0x7f030037,
						0x7f030042,
						0x7f030059,
						0x7f030068,
						0x7f030069,
						0x7f03006a,
						0x7f03006b,
						0x7f03006c,
						0x7f030070,
						0x7f030071,
						0x7f03007c,
						0x7f030081,
						0x7f0300a3,
						0x7f0300a4,
						0x7f0300a5,
						0x7f0300a6,
						0x7f0300a7,
						0x7f0300a8,
						0x7f0300a9,
						0x7f0300aa,
						0x7f0300ab,
						0x7f0300ad,
						0x7f0300c3,
						0x7f0300dc,
						0x7f0300dd,
						0x7f0300de,
						0x7f0300e1,
						0x7f0300e3,
						0x7f0300ea,
						0x7f0300eb,
						0x7f0300ed,
						0x7f0300ee,
						0x7f0300ef,
						0x7f03013a,
						0x7f030146,
						0x7f0301a0,
						0x7f0301a1,
						0x7f0301a4,
						0x7f0301a5,
						0x7f0301a6,
						0x7f0301a7,
						0x7f0301a8,
						0x7f0301a9,
						0x7f0301aa,
						0x7f0301dc,
						0x7f0301dd,
						0x7f0301de,
						0x7f0301ed,
						0x7f0301ef,
						0x7f0301f6,
						0x7f0301f7,
						0x7f0301f8,
						0x7f0301f9,
						0x7f03020c,
						0x7f03020d,
						0x7f03020e,
						0x7f03020f,
						0x7f03021e,
						0x7f03021f,
						0x7f030236,
						0x7f030261,
						0x7f030262,
						0x7f030263,
						0x7f030264,
						0x7f030266,
						0x7f030267,
						0x7f030268,
						0x7f030269,
						0x7f03026c,
						0x7f03026d,
						0x7f030287,
						0x7f030288,
						0x7f030289,
						0x7f03028a,
						0x7f03029b,
						0x7f0302a4,
						0x7f0302a5,
						0x7f0302a6,
						0x7f0302a7,
						0x7f0302a8,
						0x7f0302a9,
						0x7f0302aa,
						0x7f0302ab,
						0x7f0302ac,
						0x7f0302ad};
			
			public static int[] BottomAppBar = new int[] {
						0x7f03004c,
						0x7f0300fe,
						0x7f0300ff,
						0x7f030100,
						0x7f030101,
						0x7f030136};
			
			public static int[] BottomNavigationView = new int[] {
						0x7f0300f0,
						0x7f03014b,
						0x7f03014d,
						0x7f03014f,
						0x7f030150,
						0x7f030154,
						0x7f030155,
						0x7f030156,
						0x7f030159,
						0x7f0301b7};
			
			public static int[] BottomSheetBehavior_Layout = new int[] {
						0x7f030053,
						0x7f030054,
						0x7f030056,
						0x7f030057};
			
			public static int[] ButtonBarLayout = new int[] {
						0x7f030038};
			
			public static int[] CardView = new int[] {
						0x0101013f,
						0x01010140,
						0x7f030074,
						0x7f030075,
						0x7f030076,
						0x7f030077,
						0x7f030078,
						0x7f030079,
						0x7f0300bc,
						0x7f0300bd,
						0x7f0300be,
						0x7f0300bf,
						0x7f0300c0};
			
			public static int[] Chip = new int[] {
						0x01010034,
						0x010100ab,
						0x0101011f,
						0x0101014f,
						0x010101e5,
						0x7f03007e,
						0x7f03007f,
						0x7f030080,
						0x7f030082,
						0x7f030083,
						0x7f030084,
						0x7f030086,
						0x7f030087,
						0x7f030088,
						0x7f030089,
						0x7f03008a,
						0x7f03008b,
						0x7f030090,
						0x7f030091,
						0x7f030092,
						0x7f030096,
						0x7f030097,
						0x7f030098,
						0x7f030099,
						0x7f03009a,
						0x7f03009b,
						0x7f03009c,
						0x7f030134,
						0x7f03013e,
						0x7f030142,
						0x7f0301ff,
						0x7f030212,
						0x7f03026e,
						0x7f030270};
			
			public static int[] ChipGroup = new int[] {
						0x7f03007d,
						0x7f03008c,
						0x7f03008d,
						0x7f03008e,
						0x7f030217,
						0x7f030218};
			
			public static int[] CollapsingToolbarLayout = new int[] {
						0x7f0300a0,
						0x7f0300a1,
						0x7f0300c1,
						0x7f0300f7,
						0x7f0300f8,
						0x7f0300f9,
						0x7f0300fa,
						0x7f0300fb,
						0x7f0300fc,
						0x7f0300fd,
						0x7f030207,
						0x7f030209,
						0x7f03022a,
						0x7f03027b,
						0x7f03027c,
						0x7f030286};
			
			public static int[] CollapsingToolbarLayout_Layout = new int[] {
						0x7f030162,
						0x7f030163};
			
			public static int[] ColorStateListItem = new int[] {
						0x010101a5,
						0x0101031f,
						0x7f030039};
			
			public static int[] CompoundButton = new int[] {
						0x01010107,
						0x7f030072,
						0x7f030073};
			
			public static int[] Constraint = new int[] {
						0x010100c4,
						0x010100d0,
						0x010100dc,
						0x010100f4,
						0x010100f5,
						0x010100f7,
						0x010100f8,
						0x010100f9,
						0x010100fa,
						0x0101011f,
						0x01010120,
						0x0101013f,
						0x01010140,
						0x0101031f,
						0x01010320,
						0x01010321,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103b5,
						0x010103b6,
						0x010103fa,
						0x01010440,
						0x7f03003c,
						0x7f03004f,
						0x7f030050,
						0x7f030051,
						0x7f03007b,
						0x7f0300b2,
						0x7f0300e7,
						0x7f03010b,
						0x7f03010c,
						0x7f03010d,
						0x7f03010e,
						0x7f03010f,
						0x7f030110,
						0x7f030111,
						0x7f030112,
						0x7f030113,
						0x7f030114,
						0x7f030115,
						0x7f030116,
						0x7f030117,
						0x7f030119,
						0x7f03011a,
						0x7f03011b,
						0x7f03011c,
						0x7f03011d,
						0x7f030164,
						0x7f030165,
						0x7f030166,
						0x7f030167,
						0x7f030168,
						0x7f030169,
						0x7f03016a,
						0x7f03016b,
						0x7f03016c,
						0x7f03016d,
						0x7f03016e,
						0x7f03016f,
						0x7f030170,
						0x7f030171,
						0x7f030172,
						0x7f030173,
						0x7f030174,
						0x7f030175,
						0x7f030176,
						0x7f030177,
						0x7f030178,
						0x7f030179,
						0x7f03017a,
						0x7f03017b,
						0x7f03017c,
						0x7f03017d,
						0x7f03017e,
						0x7f03017f,
						0x7f030180,
						0x7f030181,
						0x7f030182,
						0x7f030183,
						0x7f030184,
						0x7f030185,
						0x7f030186,
						0x7f030187,
						0x7f030188,
						0x7f030189,
						0x7f03018a,
						0x7f03018b,
						0x7f03018c,
						0x7f03018d,
						0x7f03018f,
						0x7f030190,
						0x7f030191,
						0x7f030192,
						0x7f030193,
						0x7f030194,
						0x7f030195,
						0x7f030196,
						0x7f0301c3,
						0x7f0301c4,
						0x7f0301e4,
						0x7f0301eb,
						0x7f030293,
						0x7f030295,
						0x7f03029c};
			
			public static int[] ConstraintLayout_Layout = new int[] {
						0x010100c4,
						0x010100d5,
						0x010100d6,
						0x010100d7,
						0x010100d8,
						0x010100d9,
						0x010100dc,
						0x0101011f,
						0x01010120,
						0x0101013f,
						0x01010140,
						0x010103b3,
						0x010103b4,
						0x01010440,
						0x7f03004f,
						0x7f030050,
						0x7f030051,
						0x7f03007b,
						0x7f0300af,
						0x7f0300b2,
						0x7f03010b,
						0x7f03010c,
						0x7f03010d,
						0x7f03010e,
						0x7f03010f,
						0x7f030110,
						0x7f030111,
						0x7f030112,
						0x7f030113,
						0x7f030114,
						0x7f030115,
						0x7f030116,
						0x7f030117,
						0x7f030119,
						0x7f03011a,
						0x7f03011b,
						0x7f03011c,
						0x7f03011d,
						0x7f03015c,
						0x7f030164,
						0x7f030165,
						0x7f030166,
						0x7f030167,
						0x7f030168,
						0x7f030169,
						0x7f03016a,
						0x7f03016b,
						0x7f03016c,
						0x7f03016d,
						0x7f03016e,
						0x7f03016f,
						0x7f030170,
						0x7f030171,
						0x7f030172,
						0x7f030173,
						0x7f030174,
						0x7f030175,
						0x7f030176,
						0x7f030177,
						0x7f030178,
						0x7f030179,
						0x7f03017a,
						0x7f03017b,
						0x7f03017c,
						0x7f03017d,
						0x7f03017e,
						0x7f03017f,
						0x7f030180,
						0x7f030181,
						0x7f030182,
						0x7f030183,
						0x7f030184,
						0x7f030185,
						0x7f030186,
						0x7f030187,
						0x7f030188,
						0x7f030189,
						0x7f03018a,
						0x7f03018b,
						0x7f03018c,
						0x7f03018d,
						0x7f03018f,
						0x7f030190,
						0x7f030191,
						0x7f030192,
						0x7f030193,
						0x7f030194,
						0x7f030195,
						0x7f030196,
						0x7f030199};
			
			public static int[] ConstraintLayout_placeholder = new int[] {
						0x7f0300b4,
						0x7f0301ec};
			
			public static int[] ConstraintSet = new int[] {
						0x010100c4,
						0x010100d0,
						0x010100dc,
						0x010100f4,
						0x010100f5,
						0x010100f7,
						0x010100f8,
						0x010100f9,
						0x010100fa,
						0x0101011f,
						0x01010120,
						0x0101013f,
						0x01010140,
						0x010101b5,
						0x010101b6,
						0x0101031f,
						0x01010320,
						0x01010321,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103b5,
						0x010103b6,
						0x010103fa,
						0x01010440,
						0x7f03003c,
						0x7f03004f,
						0x7f030050,
						0x7f030051,
						0x7f03007b,
						0x7f0300b2,
						0x7f0300db,
						0x7f0300e7,
						0x7f03010b,
						0x7f03010c,
						0x7f03010d,
						0x7f03010e,
						0x7f03010f,
						0x7f030110,
						0x7f030111,
						0x7f030112,
						0x7f030113,
						0x7f030114,
						0x7f030115,
						0x7f030116,
						0x7f030117,
						0x7f030119,
						0x7f03011a,
						0x7f03011b,
						0x7f03011c,
						0x7f03011d,
						0x7f030164,
						0x7f030165,
						0x7f030166,
						0x7f030167,
						0x7f030168,
						0x7f030169,
						0x7f03016a,
						0x7f03016b,
						0x7f03016c,
						0x7f03016d,
						0x7f03016e,
						0x7f03016f,
						0x7f030170,
						0x7f030171,
						0x7f030172,
						0x7f030173,
						0x7f030174,
						0x7f030175,
						0x7f030176,
						0x7f030177,
						0x7f030178,
						0x7f030179,
						0x7f03017a,
						0x7f03017b,
						0x7f03017c,
						0x7f03017d,
						0x7f03017e,
						0x7f03017f,
						0x7f030180,
						0x7f030181,
						0x7f030182,
						0x7f030183,
						0x7f030184,
						0x7f030185,
						0x7f030186,
						0x7f030187,
						0x7f030188,
						0x7f030189,
						0x7f03018a,
						0x7f03018b,
						0x7f03018c,
						0x7f03018d,
						0x7f03018f,
						0x7f030190,
						0x7f030191,
						0x7f030192,
						0x7f030193,
						0x7f030194,
						0x7f030195,
						0x7f030196,
						0x7f0301c3,
						0x7f0301c4,
						0x7f0301e4,
						0x7f0301eb,
						0x7f030293,
						0x7f030295};
			
			public static int[] CoordinatorLayout = new int[] {
						0x7f030158,
						0x7f030229};
			
			public static int[] CoordinatorLayout_Layout = new int[] {
						0x010100b3,
						0x7f03015f,
						0x7f030160,
						0x7f030161,
						0x7f03018e,
						0x7f030197,
						0x7f030198};
			
			public static int[] CustomAttribute = new int[] {
						0x7f030041,
						0x7f0300cd,
						0x7f0300ce,
						0x7f0300cf,
						0x7f0300d0,
						0x7f0300d1,
						0x7f0300d2,
						0x7f0300d4,
						0x7f0300d5};
			
			public static int[] DesignTheme = new int[] {
						0x7f03005c,
						0x7f03005d};
			
			public static int[] DrawerArrowToggle = new int[] {
						0x7f03003f,
						0x7f030040,
						0x7f03004e,
						0x7f0300a2,
						0x7f0300e8,
						0x7f03012b,
						0x7f03021d,
						0x7f030272};
			
			public static int[] FloatingActionButton = new int[] {
						0x7f03004c,
						0x7f03004d,
						0x7f030058,
						0x7f0300f0,
						0x7f030102,
						0x7f030103,
						0x7f030134,
						0x7f03013c,
						0x7f0301b3,
						0x7f0301f1,
						0x7f0301ff,
						0x7f030212,
						0x7f03029a};
			
			public static int[] FloatingActionButton_Behavior_Layout = new int[] {
						0x7f030052};
			
			public static int[] FlowLayout = new int[] {
						0x7f030152,
						0x7f03019f};
			
			public static int[] FontFamily = new int[] {
						0x7f030120,
						0x7f030121,
						0x7f030122,
						0x7f030123,
						0x7f030124,
						0x7f030125};
			
			public static int[] FontFamilyFont = new int[] {
						0x01010532,
						0x01010533,
						0x0101053f,
						0x0101056f,
						0x01010570,
						0x7f03011e,
						0x7f030126,
						0x7f030127,
						0x7f030128,
						0x7f030299};
			
			public static int[] ForegroundLinearLayout = new int[] {
						0x01010109,
						0x01010200,
						0x7f030129};
			
			public static int[] GPUImageView = new int[] {
						0x7f03012d,
						0x7f03012e};
			
			public static int[] GradientColor = new int[] {
						0x0101019d,
						0x0101019e,
						0x010101a1,
						0x010101a2,
						0x010101a3,
						0x010101a4,
						0x01010201,
						0x0101020b,
						0x01010510,
						0x01010511,
						0x01010512,
						0x01010513};
			
			public static int[] GradientColorItem = new int[] {
						0x010101a5,
						0x01010514};
			
			public static int[] ImageFilterView = new int[] {
						0x7f03003b,
						0x7f030067,
						0x7f0300c2,
						0x7f0300ca,
						0x7f0301d7,
						0x7f030200,
						0x7f030201,
						0x7f030202,
						0x7f03029e};
			
			public static int[] KeyAttribute = new int[] {
						0x0101031f,
						0x01010320,
						0x01010321,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103fa,
						0x01010440,
						0x7f0300cc,
						0x7f03012a,
						0x7f0301c3,
						0x7f0301c5,
						0x7f030293,
						0x7f030295};
			
			public static int[] KeyCycle = new int[] {
						0x0101031f,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103fa,
						0x01010440,
						0x7f0300cc,
						0x7f03012a,
						0x7f0301c3,
						0x7f0301c5,
						0x7f030293,
						0x7f030295,
						0x7f0302a0,
						0x7f0302a1,
						0x7f0302a2,
						0x7f0302a3};
			
			public static int[] KeyFrame = new int[] {
						-1};
			
			public static int[] KeyFramesAcceleration = new int[] {
						-1};
			
			public static int[] KeyFramesVelocity = new int[] {
						-1};
			
			public static int[] KeyPosition = new int[] {
						0x7f0300cc,
						0x7f0300e7,
						0x7f03012a,
						0x7f030157,
						0x7f0301c5,
						0x7f0301e4,
						0x7f0301e6,
						0x7f0301e7,
						0x7f0301e8,
						0x7f0301e9,
						0x7f030219,
						0x7f030293};
			
			public static int[] KeyTimeCycle = new int[] {
						0x0101031f,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103fa,
						0x01010440,
						0x7f0300cc,
						0x7f03012a,
						0x7f0301c3,
						0x7f0301c5,
						0x7f030293,
						0x7f030295,
						0x7f03029f,
						0x7f0302a0,
						0x7f0302a1,
						0x7f0302a2};
			
			public static int[] KeyTrigger = new int[] {
						0x7f03012a,
						0x7f0301c5,
						0x7f0301c6,
						0x7f0301c7,
						0x7f0301d0,
						0x7f0301d2,
						0x7f0301d3,
						0x7f030296,
						0x7f030297,
						0x7f030298};
			
			public static int[] Layout = new int[] {
						0x010100c4,
						0x010100f4,
						0x010100f5,
						0x010100f7,
						0x010100f8,
						0x010100f9,
						0x010100fa,
						0x010103b5,
						0x010103b6,
						0x7f03004f,
						0x7f030050,
						0x7f030051,
						0x7f03007b,
						0x7f0300b2,
						0x7f030164,
						0x7f030165,
						0x7f030166,
						0x7f030167,
						0x7f030168,
						0x7f030169,
						0x7f03016a,
						0x7f03016b,
						0x7f03016c,
						0x7f03016d,
						0x7f03016e,
						0x7f03016f,
						0x7f030170,
						0x7f030171,
						0x7f030172,
						0x7f030173,
						0x7f030174,
						0x7f030175,
						0x7f030176,
						0x7f030177,
						0x7f030178,
						0x7f030179,
						0x7f03017a,
						0x7f03017b,
						0x7f03017c,
						0x7f03017d,
						0x7f03017e,
						0x7f03017f,
						0x7f030180,
						0x7f030181,
						0x7f030182,
						0x7f030184,
						0x7f030185,
						0x7f030186,
						0x7f030187,
						0x7f030188,
						0x7f030189,
						0x7f03018a,
						0x7f03018b,
						0x7f03018c,
						0x7f03018d,
						0x7f03018f,
						0x7f030190,
						0x7f030191,
						0x7f030192,
						0x7f030193,
						0x7f030194,
						0x7f030195,
						0x7f030196,
						0x7f0301b2,
						0x7f0301b5,
						0x7f0301b8,
						0x7f0301b9};
			
			public static int[] LinearLayoutCompat = new int[] {
						0x010100af,
						0x010100c4,
						0x01010126,
						0x01010127,
						0x01010128,
						0x7f0300e0,
						0x7f0300e2,
						0x7f0301b6,
						0x7f030211};
			
			public static int[] LinearLayoutCompat_Layout = new int[] {
						0x010100b3,
						0x010100f4,
						0x010100f5,
						0x01010181};
			
			public static int[] ListPopupWindow = new int[] {
						0x010102ac,
						0x010102ad};
			
			public static int[] MaterialButton = new int[] {
						0x010101b7,
						0x010101b8,
						0x010101b9,
						0x010101ba,
						0x7f03004c,
						0x7f03004d,
						0x7f0300c5,
						0x7f03013d,
						0x7f03013f,
						0x7f030140,
						0x7f030141,
						0x7f030143,
						0x7f030144,
						0x7f0301ff,
						0x7f03022b,
						0x7f03022c};
			
			public static int[] MaterialCardView = new int[] {
						0x7f03022b,
						0x7f03022c};
			
			public static int[] MaterialComponentsTheme = new int[] {
						0x7f03005c,
						0x7f03005d,
						0x7f030085,
						0x7f03008f,
						0x7f030093,
						0x7f0300a3,
						0x7f0300a4,
						0x7f0300aa,
						0x7f0300ab,
						0x7f0300ac,
						0x7f0300ef,
						0x7f03010a,
						0x7f0301ad,
						0x7f0301ae,
						0x7f0301cd,
						0x7f030208,
						0x7f03021a,
						0x7f03024e,
						0x7f030257,
						0x7f030258,
						0x7f030259,
						0x7f03025a,
						0x7f03025b,
						0x7f03025c,
						0x7f03025d,
						0x7f03025e,
						0x7f03025f,
						0x7f030260,
						0x7f030265,
						0x7f03026a,
						0x7f03026b,
						0x7f03026f};
			
			public static int[] MenuGroup = new int[] {
						0x0101000e,
						0x010100d0,
						0x01010194,
						0x010101de,
						0x010101df,
						0x010101e0};
			
			public static int[] MenuItem = new int[] {
						0x01010002,
						0x0101000e,
						0x010100d0,
						0x01010106,
						0x01010194,
						0x010101de,
						0x010101df,
						0x010101e1,
						0x010101e2,
						0x010101e3,
						0x010101e4,
						0x010101e5,
						0x0101026f,
						0x7f030013,
						0x7f030025,
						0x7f030026,
						0x7f03003a,
						0x7f0300b5,
						0x7f030143,
						0x7f030144,
						0x7f0301cf,
						0x7f030210,
						0x7f03028b};
			
			public static int[] MenuView = new int[] {
						0x010100ae,
						0x0101012c,
						0x0101012d,
						0x0101012e,
						0x0101012f,
						0x01010130,
						0x01010131,
						0x7f0301f0,
						0x7f03022d};
			
			public static int[] MockView = new int[] {
						0x7f0301ba,
						0x7f0301bb,
						0x7f0301bc,
						0x7f0301bd,
						0x7f0301be,
						0x7f0301bf};
			
			public static int[] Motion = new int[] {
						0x7f03003c,
						0x7f0300e7,
						0x7f0301c2,
						0x7f0301c4,
						0x7f0301e4,
						0x7f030293};
			
			public static int[] MotionHelper = new int[] {
						0x7f0301d1,
						0x7f0301d4};
			
			public static int[] MotionLayout = new int[] {
						0x7f03003d,
						0x7f0300cb,
						0x7f03015c,
						0x7f0301c0,
						0x7f0301c3,
						0x7f030213};
			
			public static int[] MotionScene = new int[] {
						0x7f0300d6,
						0x7f03015d};
			
			public static int[] MotionTelltales = new int[] {
						0x7f030253,
						0x7f030254,
						0x7f030255};
			
			public static int[] MvxBinding = new int[] {
						0x7f030000,
						0x7f030004};
			
			public static int[] MvxControl = new int[] {
						0x7f030005};
			
			public static int[] MvxExpandableListView = new int[] {
						0x7f030002};
			
			public static int[] MvxListView = new int[] {
						0x7f030001,
						0x7f030003};
			
			public static int[] NavigationView = new int[] {
						0x010100d4,
						0x010100dd,
						0x0101011f,
						0x7f0300f0,
						0x7f03012f,
						0x7f03014b,
						0x7f03014c,
						0x7f03014e,
						0x7f030150,
						0x7f030153,
						0x7f030156,
						0x7f0301b7};
			
			public static int[] OnClick = new int[] {
						0x7f030095,
						0x7f030252};
			
			public static int[] OnSwipe = new int[] {
						0x7f0300e4,
						0x7f0300e5,
						0x7f0300e6,
						0x7f03019d,
						0x7f0301af,
						0x7f0301b4,
						0x7f0301c8,
						0x7f0301ce,
						0x7f0301d5,
						0x7f03028c,
						0x7f03028d,
						0x7f03028e};
			
			public static int[] PopupWindow = new int[] {
						0x01010176,
						0x010102c9,
						0x7f0301d6};
			
			public static int[] PopupWindowBackgroundState = new int[] {
						0x7f030224};
			
			public static int[] ProgressWheel = new int[] {
						0x7f030028,
						0x7f030029,
						0x7f03002a,
						0x7f03002b,
						0x7f03002c,
						0x7f03002d,
						0x7f03002e,
						0x7f03002f,
						0x7f030030,
						0x7f030031,
						0x7f030032,
						0x7f030033};
			
			public static int[] PropertySet = new int[] {
						0x010100dc,
						0x0101031f,
						0x7f030183,
						0x7f0301c3,
						0x7f03029c};
			
			public static int[] RecycleListView = new int[] {
						0x7f0301d8,
						0x7f0301db};
			
			public static int[] RecyclerView = new int[] {
						0x010100c4,
						0x010100f1,
						0x7f030104,
						0x7f030105,
						0x7f030106,
						0x7f030107,
						0x7f030108,
						0x7f03015e,
						0x7f0301fe,
						0x7f03021c,
						0x7f030222};
			
			public static int[] ScrimInsetsFrameLayout = new int[] {
						0x7f030149};
			
			public static int[] ScrollingViewBehavior_Layout = new int[] {
						0x7f030055};
			
			public static int[] SearchView = new int[] {
						0x010100da,
						0x0101011f,
						0x01010220,
						0x01010264,
						0x7f030096,
						0x7f0300ae,
						0x7f0300d7,
						0x7f03012c,
						0x7f030145,
						0x7f03015b,
						0x7f0301f4,
						0x7f0301f5,
						0x7f03020a,
						0x7f03020b,
						0x7f03022e,
						0x7f030233,
						0x7f03029d};
			
			public static int[] SegmentedGroup = new int[] {
						0x7f030203,
						0x7f030204,
						0x7f030205,
						0x7f030206};
			
			public static int[] Snackbar = new int[] {
						0x7f03021a,
						0x7f03021b};
			
			public static int[] SnackbarLayout = new int[] {
						0x0101011f,
						0x7f0300f0,
						0x7f0301b0};
			
			public static int[] Spinner = new int[] {
						0x010100b2,
						0x01010176,
						0x0101017b,
						0x01010262,
						0x7f0301ee};
			
			public static int[] State = new int[] {
						0x010100d0,
						0x7f0300b3};
			
			public static int[] StateListDrawable = new int[] {
						0x0101011c,
						0x01010194,
						0x01010195,
						0x01010196,
						0x0101030c,
						0x0101030d};
			
			public static int[] StateListDrawableItem = new int[] {
						0x01010199};
			
			public static int[] StateSet = new int[] {
						0x7f0300d8};
			
			public static int[] SwitchCompat = new int[] {
						0x01010124,
						0x01010125,
						0x01010142,
						0x7f030214,
						0x7f030220,
						0x7f030234,
						0x7f030235,
						0x7f030237,
						0x7f030273,
						0x7f030274,
						0x7f030275,
						0x7f03028f,
						0x7f030290,
						0x7f030291};
			
			public static int[] TabItem = new int[] {
						0x01010002,
						0x010100f2,
						0x0101014f};
			
			public static int[] TabLayout = new int[] {
						0x7f030238,
						0x7f030239,
						0x7f03023a,
						0x7f03023b,
						0x7f03023c,
						0x7f03023d,
						0x7f03023e,
						0x7f03023f,
						0x7f030240,
						0x7f030241,
						0x7f030242,
						0x7f030243,
						0x7f030244,
						0x7f030245,
						0x7f030246,
						0x7f030247,
						0x7f030248,
						0x7f030249,
						0x7f03024a,
						0x7f03024b,
						0x7f03024c,
						0x7f03024d,
						0x7f03024f,
						0x7f030250,
						0x7f030251};
			
			public static int[] TextAppearance = new int[] {
						0x01010095,
						0x01010096,
						0x01010097,
						0x01010098,
						0x0101009a,
						0x0101009b,
						0x01010161,
						0x01010162,
						0x01010163,
						0x01010164,
						0x010103ac,
						0x7f03011f,
						0x7f030256};
			
			public static int[] TextInputLayout = new int[] {
						0x0101009a,
						0x01010150,
						0x7f03005e,
						0x7f03005f,
						0x7f030060,
						0x7f030061,
						0x7f030062,
						0x7f030063,
						0x7f030064,
						0x7f030065,
						0x7f030066,
						0x7f0300c6,
						0x7f0300c7,
						0x7f0300c8,
						0x7f0300c9,
						0x7f0300f3,
						0x7f0300f4,
						0x7f030131,
						0x7f030132,
						0x7f030133,
						0x7f030137,
						0x7f030138,
						0x7f030139,
						0x7f0301df,
						0x7f0301e0,
						0x7f0301e1,
						0x7f0301e2,
						0x7f0301e3};
			
			public static int[] ThemeEnforcement = new int[] {
						0x01010034,
						0x7f0300f1,
						0x7f0300f2};
			
			public static int[] Toolbar = new int[] {
						0x010100af,
						0x01010140,
						0x7f03006d,
						0x7f03009e,
						0x7f03009f,
						0x7f0300b6,
						0x7f0300b7,
						0x7f0300b8,
						0x7f0300b9,
						0x7f0300ba,
						0x7f0300bb,
						0x7f0301ab,
						0x7f0301ac,
						0x7f0301b1,
						0x7f0301ca,
						0x7f0301cb,
						0x7f0301ee,
						0x7f03022f,
						0x7f030230,
						0x7f030231,
						0x7f03027b,
						0x7f03027d,
						0x7f03027e,
						0x7f03027f,
						0x7f030280,
						0x7f030281,
						0x7f030282,
						0x7f030283,
						0x7f030284};
			
			public static int[] Transform = new int[] {
						0x01010320,
						0x01010321,
						0x01010322,
						0x01010323,
						0x01010324,
						0x01010325,
						0x01010326,
						0x01010327,
						0x01010328,
						0x010103fa,
						0x01010440};
			
			public static int[] Transition = new int[] {
						0x010100d0,
						0x7f030048,
						0x7f0300b0,
						0x7f0300b1,
						0x7f0300ec,
						0x7f03015d,
						0x7f0301c1,
						0x7f0301e4,
						0x7f030223,
						0x7f030292,
						0x7f030294};
			
			public static int[] Variant = new int[] {
						0x7f0300b3,
						0x7f0301fa,
						0x7f0301fb,
						0x7f0301fc,
						0x7f0301fd};
			
			public static int[] View = new int[] {
						0x01010000,
						0x010100da,
						0x7f0301d9,
						0x7f0301da,
						0x7f030271};
			
			public static int[] ViewBackgroundHelper = new int[] {
						0x010100d4,
						0x7f03004c,
						0x7f03004d};
			
			public static int[] ViewStubCompat = new int[] {
						0x010100d0,
						0x010100f2,
						0x010100f3};
		}
		
		public class Xml {
			
			// aapt resource value: 0x7f050000
			public const int xamarin_essentials_fileprovider_file_paths = 2131755008;
			
			static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
