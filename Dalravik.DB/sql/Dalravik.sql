/*
  Dalravik database schema (SQL Server 2008 or later, all objects in dbo).
  Tables, views, table-valued functions and stored procedures used by
  Dalravik.DB/src/Service and Dalravik.Framework/src/BizModule.
  Run in an empty database whose collation is case-insensitive (the code mixes the case of
  names; parameter names need a case-insensitive server collation too).
  Keys are IDENTITY where the code inserts rows without giving the key.
  No seed rows are needed: dbo.IdServer creates its counters on first use.
  Money is decimal(18,2), weights decimal(18,3).
*/

CREATE TABLE dbo.AdvertRecord (
    RecordID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AdvertLabel varchar(50) NOT NULL,
    RefURL varchar(200) NULL,
    RecordTime datetime NOT NULL DEFAULT GETDATE(),
    ClientIP nvarchar(50) NULL
)
GO

CREATE TABLE dbo.Areas (
    AreaID int NOT NULL PRIMARY KEY,
    AreaName nvarchar(50) NOT NULL,
    AreaLevel tinyint NOT NULL,
    ParentID int NOT NULL DEFAULT 0,
    AreaDetail nvarchar(200) NULL,
    WareHouseID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.AreaDelivery (
    AreaDeliveryID int NOT NULL PRIMARY KEY,
    AreaID int NOT NULL,
    DeliverID tinyint NOT NULL,
    MinAmount decimal(18,2) NOT NULL DEFAULT 0,
    MaxAmount decimal(18,2) NOT NULL,
    AllowWeight decimal(18,3) NOT NULL DEFAULT 0,
    BasePrice decimal(18,2) NOT NULL DEFAULT 0,
    ExceedUnitPrice decimal(18,2) NOT NULL DEFAULT 0,
    AllowUse bit NOT NULL DEFAULT 1
)
GO

CREATE TABLE dbo.Article (
    ArticleID int NOT NULL PRIMARY KEY,
    ArticleTitle nvarchar(200) NOT NULL,
    CategoryID tinyint NOT NULL,
    IndexShow bit NOT NULL DEFAULT 0,
    Prominent bit NOT NULL DEFAULT 0,
    ArticleContent nvarchar(max) NULL,
    PublishDate datetime NOT NULL DEFAULT GETDATE(),
    LinkURL varchar(200) NULL,
    OrderID smallint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.BeautyContestUser (
    BeautyID int NOT NULL PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    Sex bit NOT NULL DEFAULT 0,
    Age tinyint NULL,
    Education nvarchar(50) NULL,
    Occupation nvarchar(50) NULL,
    Nation nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Constellation nvarchar(20) NULL,
    Hobby nvarchar(200) NULL,
    PicNum tinyint NOT NULL DEFAULT 0,
    RealName nvarchar(50) NULL,
    BirthDate datetime NULL,
    IDCard varchar(18) NULL,
    Birthplace nvarchar(100) NULL,
    Company nvarchar(100) NULL,
    HomeAddress nvarchar(200) NULL,
    Mobile varchar(20) NULL,
    Telephone varchar(20) NULL,
    EMail varchar(100) NULL,
    QQ varchar(20) NULL,
    OrderID int NOT NULL DEFAULT 0,
    isShow bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.BeautyContestDescription (
    BeautyID int NOT NULL PRIMARY KEY,
    Description nvarchar(max) NULL
)
GO

CREATE TABLE dbo.BeautyContestVote (
    VoteID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BeautyID int NOT NULL,
    UserID int NOT NULL,
    VoteIP varchar(50) NULL,
    VoteCount int NOT NULL DEFAULT 1,
    votetime datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.Brand (
    BrandID int NOT NULL PRIMARY KEY,
    BrandName nvarchar(100) NOT NULL,
    BrandENName varchar(100) NULL,
    OrderID smallint NULL,
    IndexShow bit NULL,
    HasPic bit NULL,
    Description nvarchar(max) NULL
)
GO

CREATE TABLE dbo.CashCard (
    CashCardID varchar(50) NOT NULL PRIMARY KEY,
    CardAmount decimal(18,2) NOT NULL,
    IsUsed bit NOT NULL DEFAULT 0,
    UserID int NULL,
    UsedTime datetime NULL
)
GO

CREATE TABLE dbo.Category (
    CategoryID int NOT NULL PRIMARY KEY,
    ParentID int NOT NULL DEFAULT 0,
    CategoryName nvarchar(50) NOT NULL,
    CategoryEName varchar(50) NULL,
    CategoryLevel tinyint NOT NULL DEFAULT 1,
    Navigation nvarchar(200) NULL,
    Keyword nvarchar(200) NULL,
    OrderID smallint NULL,
    ScoreRule tinyint NOT NULL DEFAULT 0,
    HasPic bit NOT NULL DEFAULT 0,
    UpdateTime datetime NULL,
    IsShow bit NOT NULL DEFAULT 1
)
GO

CREATE TABLE dbo.CategoryCommend (
    CategoryID int NOT NULL,
    ShowPage int NOT NULL,
    CommendType int NOT NULL,
    ProductID int NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (CategoryID, ShowPage, CommendType, ProductID)
)
GO

CREATE TABLE dbo.CategoryNavig (
    NavigID int NOT NULL PRIMARY KEY,
    NavigContent nvarchar(max) NOT NULL,
    CategoryID int NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    ShowPage int NOT NULL,
    NavigType tinyint NOT NULL DEFAULT 0,
    ChannelID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.ccbSalePrice (
    id int NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    SalePrice decimal(18,2) NOT NULL
)
GO

CREATE TABLE dbo.CPSPartner (
    PartnerID int NOT NULL PRIMARY KEY,
    PartnerName nvarchar(100) NOT NULL,
    IsEnabled bit NOT NULL DEFAULT 1,
    SaveCookieDate int NOT NULL DEFAULT 30,
    ComRate decimal(5,4) NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.CPSOrders (
    OrderID int NOT NULL PRIMARY KEY,
    PartnerID int NOT NULL,
    SourceUserID varchar(50) NULL,
    ComAmount decimal(18,2) NOT NULL DEFAULT 0,
    ComStatus tinyint NOT NULL DEFAULT 0,
    Ex1 varchar(500) NULL,
    Ex2 varchar(500) NULL,
    Ex3 varchar(500) NULL
)
GO

CREATE TABLE dbo.CPSUserInfo (
    cpsID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IntroducerID int NOT NULL,
    UserID int NOT NULL,
    SourceUserID varchar(500) NULL,
    SourceURL varchar(500) NULL,
    SourceIP varchar(20) NULL,
    Type tinyint NOT NULL DEFAULT 0,
    VisitDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.Deliver (
    DeliverID tinyint NOT NULL PRIMARY KEY,
    DeliverName nvarchar(50) NOT NULL,
    DeliverDesc nvarchar(200) NULL
)
GO

CREATE TABLE dbo.error (
    ErrorID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ErrorPage nvarchar(max) NULL,
    ErrorTime datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.Favorites (
    UserID int NOT NULL,
    ProductID int NOT NULL,
    FavoritesDate datetime NOT NULL DEFAULT GETDATE(),
    PRIMARY KEY (UserID, ProductID)
)
GO

CREATE TABLE dbo.FeedBack (
    FeedBackID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    UserID int NOT NULL,
    UserEMail varchar(500) NULL,
    NickName varchar(500) NULL,
    FeedBackContent nvarchar(max) NULL,
    FeedBackStatus tinyint NOT NULL DEFAULT 1,
    FeedBackDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.FriendLink (
    LinkID int NOT NULL PRIMARY KEY,
    LinkName nvarchar(50) NOT NULL,
    LinkURL varchar(200) NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    Logo varchar(200) NULL,
    LinkDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.GroupBuy (
    GroupID int NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    GroupTitle nvarchar(100) NOT NULL,
    Description nvarchar(max) NULL,
    ProductDesc nvarchar(max) NULL,
    SalePrice decimal(18,2) NOT NULL,
    StartDate datetime NOT NULL,
    EndDate datetime NOT NULL,
    BuyNum int NOT NULL DEFAULT 0,
    GroupState tinyint NOT NULL DEFAULT 0,
    SubmitDate datetime NOT NULL DEFAULT GETDATE(),
    SubmitStiff nvarchar(50) NULL,
    WareHouse smallint NOT NULL DEFAULT 0,
    Sort int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.GroupBuyOrder (
    GroupID int NOT NULL,
    OrderID int NOT NULL,
    BuyNum int NOT NULL,
    PRIMARY KEY (GroupID, OrderID)
)
GO

CREATE TABLE dbo.GroupBuyTier (
    GroupID int NOT NULL,
    BuyPrice decimal(18,2) NOT NULL,
    AllowQuantity int NOT NULL,
    PRIMARY KEY (GroupID, BuyPrice)
)
GO

CREATE TABLE dbo.GroupPurchases (
    GroupPurchaseID int NOT NULL PRIMARY KEY,
    GpasTitle nvarchar(100) NOT NULL,
    GpasType tinyint NOT NULL DEFAULT 0,
    DiscountAmount decimal(18,2) NOT NULL DEFAULT 0,
    TotalAmount decimal(18,2) NOT NULL DEFAULT 0,
    DeliverAmount decimal(18,2) NOT NULL DEFAULT 0,
    DeliverID tinyint NOT NULL DEFAULT 0,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL,
    AllawArea int NOT NULL DEFAULT 0,
    Usable bit NULL,
    CreateTime datetime NULL DEFAULT GETDATE(),
    GpasDemo nvarchar(max) NULL,
    PayAmount decimal(18,2) NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.GroupPurchaseCode (
    GroupPurchaseID int NOT NULL,
    VoucherCode varchar(50) NOT NULL,
    IsUsed bit NOT NULL DEFAULT 0,
    OrderID int NULL,
    UseTime datetime NULL,
    PRIMARY KEY (GroupPurchaseID, VoucherCode)
)
GO

CREATE TABLE dbo.GroupPurchaseProduct (
    GroupPurchaseID int NOT NULL,
    ProductID int NOT NULL,
    Quantity int NOT NULL,
    PRIMARY KEY (GroupPurchaseID, ProductID)
)
GO

CREATE TABLE dbo.ICBCPromotion (
    PromotionCode varchar(6) NOT NULL,
    MobilePhoneNo varchar(11) NOT NULL,
    IsUsed bit NOT NULL DEFAULT 0,
    OrderId int NULL,
    OrderTime datetime NULL,
    PRIMARY KEY (PromotionCode, MobilePhoneNo)
)
GO

CREATE TABLE dbo.IdServer (
    TableName varchar(128) NOT NULL,
    ColName varchar(128) NOT NULL,
    MaxNumber int NOT NULL,
    PRIMARY KEY (TableName, ColName)
)
GO

CREATE TABLE dbo.Information (
    InID int NOT NULL PRIMARY KEY,
    InTitle nvarchar(200) NOT NULL,
    LinkURL varchar(200) NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    ShowType tinyint NOT NULL DEFAULT 0,
    Prominent bit NOT NULL DEFAULT 0,
    CategoryID tinyint NOT NULL,
    PublishDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.Inventory (
    ProductID int NOT NULL,
    WareHouse int NOT NULL,
    Inventory int NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductID, WareHouse)
)
GO

CREATE TABLE dbo.InvoiceType (
    InvoiceTypeID tinyint NOT NULL PRIMARY KEY,
    InvoiceTypeName nvarchar(50) NOT NULL
)
GO

CREATE TABLE dbo.Invoice (
    InvoiceID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    InvoiceType tinyint NOT NULL,
    InvoiceTitle nvarchar(100) NULL,
    InvoiceDate datetime NOT NULL DEFAULT GETDATE(),
    InvoiceStatus tinyint NOT NULL DEFAULT 0,
    InvoiceTotal decimal(18,2) NOT NULL
)
GO

CREATE TABLE dbo.JointLoginUser (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Source varchar(100) NOT NULL,
    JoinLoginUserId varchar(100) NOT NULL,
    UserID int NULL,
    RealName nvarchar(100) NULL,
    Email nvarchar(200) NULL,
    Phone nvarchar(100) NULL,
    MobilePhone nvarchar(100) NULL,
    IntroducerID varchar(100) NULL,
    Type tinyint NULL,
    VisitDate datetime NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.MailToSend (
    MailID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MailFomart varchar(20) NOT NULL,
    MailTo varchar(255) NOT NULL,
    MailCc varchar(255) NULL,
    RelativePara varchar(255) NULL,
    DateEntered datetime NOT NULL
)
GO

CREATE TABLE dbo.Orders (
    OrderID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderUser int NOT NULL,
    OrderStatus tinyint NOT NULL DEFAULT 1,
    OrderType tinyint NOT NULL DEFAULT 1,
    PaymentType tinyint NOT NULL,
    OrderTime datetime NOT NULL DEFAULT GETDATE(),
    ConfirmTime datetime NULL,
    SystemConfirmTime datetime NULL,
    DeliverTime datetime NULL,
    PaymentStatus tinyint NOT NULL DEFAULT 0,
    PaymentDate datetime NULL,
    TotalAmount decimal(18,2) NOT NULL DEFAULT 0,
    PayAmount decimal(18,2) NOT NULL DEFAULT 0,
    UsedBalance decimal(18,2) NOT NULL DEFAULT 0,
    UserAddress int NOT NULL,
    DeliverID tinyint NOT NULL,
    DeliverAmount decimal(18,2) NOT NULL DEFAULT 0,
    DeliverStatus tinyint NOT NULL DEFAULT 0,
    TotalWeight decimal(18,3) NOT NULL DEFAULT 0,
    RequestTime varchar(50) NULL,
    RequestContent varchar(1000) NULL,
    OrderSocre int NOT NULL DEFAULT 0,
    ShowPrice bit NOT NULL DEFAULT 1,
    WareHouse smallint NOT NULL DEFAULT 0,
    OrderSource varchar(50) NULL
)
GO

CREATE TABLE dbo.OrderDetail (
    OrderDetailID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    ProductID int NOT NULL,
    UnitPrice decimal(12,2) NOT NULL,
    Quantity smallint NOT NULL,
    Amount decimal(12,2) NOT NULL,
    IsGift bit NOT NULL DEFAULT 0,
    IsComment tinyint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.OrderPaymentInfo (
    PaymentId varchar(20) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    PaymentTypeID tinyint NOT NULL,
    PayAmount decimal(18,2) NOT NULL,
    UserId int NOT NULL,
    PayReferenceMessage nvarchar(500) NULL
)
GO

CREATE TABLE dbo.OrderPaymentType (
    OrderPaymentTypeID tinyint NOT NULL PRIMARY KEY,
    OrderPaymentTypeName nvarchar(50) NOT NULL,
    OrderPaymentGroup tinyint NULL,
    Bankcode varchar(20) NULL,
    Disable bit NOT NULL DEFAULT 0,
    OrderPaymentPic varchar(200) NULL,
    ListOrderID tinyint NULL,
    IsShow bit NOT NULL DEFAULT 1
)
GO

CREATE TABLE dbo.OrderPromotion (
    OrderPromotionID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    PromotionType tinyint NOT NULL,
    PromotionAmount decimal(18,2) NOT NULL DEFAULT 0,
    PromotionID int NOT NULL,
    PromotionQuantity smallint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.OrderRemark (
    RemarkID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    RemarkInfo nvarchar(500) NULL,
    SubmitStaff varchar(50) NULL,
    SubmitTime datetime NOT NULL DEFAULT GETDATE(),
    RemarkType tinyint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.OrderSecKill (
    OrderId int NOT NULL PRIMARY KEY,
    SecKillId int NOT NULL,
    UserId int NOT NULL,
    SecKillDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.PCommentShow (
    CommentID int NOT NULL,
    InCategoryID int NOT NULL,
    ShowPage int NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (CommentID, InCategoryID, ShowPage)
)
GO

CREATE TABLE dbo.Product (
    ProductID int NOT NULL PRIMARY KEY,
    ProductName nvarchar(200) NOT NULL,
    ProductEName varchar(200) NULL,
    ProductDesc nvarchar(max) NULL,
    ProductSpec nvarchar(max) NULL,
    KeyWord nvarchar(200) NULL,
    BrandID int NOT NULL DEFAULT 0,
    CategoryID int NOT NULL,
    ListOrderID smallint NOT NULL DEFAULT 0,
    SaleType tinyint NOT NULL DEFAULT 0,
    ScoreRule tinyint NOT NULL DEFAULT 0,
    UnitWeight decimal(18,3) NOT NULL DEFAULT 0,
    NetWeight decimal(18,3) NULL,
    UnitDesc nvarchar(50) NULL,
    AllowSale bit NOT NULL DEFAULT 0,
    AllowPO bit NOT NULL DEFAULT 0,
    MarketPrice decimal(18,2) NOT NULL DEFAULT 0,
    SalePrice decimal(18,2) NOT NULL DEFAULT 0,
    ProductColor nvarchar(50) NULL,
    ProductStyle nvarchar(50) NULL,
    ProductSeason nvarchar(50) NULL,
    ProductLength decimal(18,3) NULL,
    ProductWidth decimal(18,3) NULL,
    ProductHeight decimal(18,3) NULL,
    ProductVolume decimal(18,3) NULL,
    BoxSize smallint NOT NULL DEFAULT 0,
    BoxWeight decimal(18,3) NULL,
    BoxLength decimal(18,3) NULL,
    BoxWidth decimal(18,3) NULL,
    BoxHeight decimal(18,3) NULL,
    ProductionAreas nvarchar(100) NULL,
    BoxType nvarchar(50) NULL,
    ShelfLifeType tinyint NOT NULL DEFAULT 0,
    ShelfLife smallint NULL,
    TextDesc nvarchar(max) NULL,
    ReturnsDays smallint NULL,
    ReplacementDays smallint NULL,
    RepairDays smallint NULL,
    StorageTemperature nvarchar(50) NULL,
    PrepareDays tinyint NULL,
    ExtendDays tinyint NOT NULL DEFAULT 0,
    IsFragile bit NOT NULL DEFAULT 0,
    IsPutup bit NOT NULL DEFAULT 0,
    IsPrecious bit NOT NULL DEFAULT 0,
    IsLiquid bit NOT NULL DEFAULT 0,
    IsPollution bit NOT NULL DEFAULT 0,
    ProviderType varchar(20) NULL,
    TaxRate decimal(18,4) NOT NULL DEFAULT 0,
    ConsignmentType tinyint NULL,
    ConsignmentCommission decimal(18,2) NULL,
    ProductType tinyint NOT NULL DEFAULT 0,
    VirtualProductType tinyint NULL,
    MustInvoice bit NOT NULL DEFAULT 0,
    IsGift bit NOT NULL DEFAULT 0,
    CanVIP bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.ProductComment (
    commentID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    RankRate tinyint NOT NULL DEFAULT 5,
    CommentTitle nvarchar(500) NULL,
    CommentContent nvarchar(500) NULL,
    UserID int NOT NULL,
    UserName nvarchar(200) NULL,
    ReplyID int NOT NULL DEFAULT 0,
    CommentDate datetime NOT NULL DEFAULT GETDATE(),
    CommentState tinyint NOT NULL DEFAULT 1,
    Average tinyint NOT NULL DEFAULT 0,
    CurrSocer decimal(18,2) NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.ProductFreeShipping (
    ProductID int NOT NULL,
    AreaID int NOT NULL,
    DeliverFee decimal(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductID, AreaID)
)
GO

CREATE TABLE dbo.ProductGifts (
    GiftID int NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    GiftProduct int NOT NULL,
    BuyPrice decimal(18,2) NOT NULL DEFAULT 0,
    BuyQuantity tinyint NOT NULL DEFAULT 1,
    GiftQuantity tinyint NOT NULL DEFAULT 1,
    StartDate datetime NOT NULL,
    EndDate datetime NOT NULL,
    TotalQuantity smallint NOT NULL DEFAULT 0,
    GiftState tinyint NOT NULL DEFAULT 0,
    IsCumulation bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.ProductGroup (
    ProductGroupID int NOT NULL PRIMARY KEY,
    GroupName nvarchar(100) NOT NULL,
    GroupPrice decimal(18,2) NOT NULL,
    ScoreRule tinyint NOT NULL DEFAULT 0,
    GroupQuantity int NOT NULL DEFAULT 0,
    GroupState tinyint NOT NULL DEFAULT 0,
    StartDate datetime NOT NULL,
    EndDate datetime NOT NULL
)
GO

CREATE TABLE dbo.ProductGroupDetail (
    ProductGroupID int NOT NULL,
    ProductID int NOT NULL,
    ProductQuantity int NOT NULL DEFAULT 1,
    PRIMARY KEY (ProductGroupID, ProductID)
)
GO

CREATE TABLE dbo.ProductPicture (
    PicID int NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    OrderID int NOT NULL DEFAULT 1,
    Size40 bit NOT NULL DEFAULT 0,
    Size80 bit NOT NULL DEFAULT 0,
    Size125 bit NOT NULL DEFAULT 0,
    Size220 bit NOT NULL DEFAULT 0,
    Size800 bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.PromotionAction (
    PromotionActionID int NOT NULL PRIMARY KEY,
    PromotionActionTitle nvarchar(100) NOT NULL,
    PromotionActionDesc nvarchar(max) NULL,
    CategoryID int NOT NULL DEFAULT 0,
    AllowAmount decimal(18,2) NOT NULL DEFAULT 0,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL,
    GiftProductID int NOT NULL DEFAULT 0,
    GiftProductQuantity smallint NOT NULL DEFAULT 0,
    Disabled bit NOT NULL DEFAULT 0,
    SaleAmount decimal(18,2) NOT NULL DEFAULT 0,
    ProductInd varchar(10) NULL,
    ActionMark varchar(50) NULL
)
GO

CREATE TABLE dbo.PromotionActionProduct (
    PromotionActionID int NOT NULL,
    ProductId int NOT NULL,
    PRIMARY KEY (PromotionActionID, ProductId)
)
GO

CREATE TABLE dbo.PromotionCode (
    PromotionCode varchar(10) NOT NULL PRIMARY KEY,
    PromotionTitle nvarchar(50) NOT NULL,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL,
    UsedLimit int NOT NULL DEFAULT 1,
    PromotionCodeStatus tinyint NOT NULL DEFAULT 0,
    PromotionAmount decimal(18,2) NOT NULL DEFAULT 0,
    OrderAmount decimal(18,2) NOT NULL DEFAULT 0,
    OrderRecordDays tinyint NOT NULL DEFAULT 0,
    OrderRecordSumAmount decimal(18,2) NOT NULL DEFAULT 0,
    AllowReUsed bit NOT NULL DEFAULT 0,
    SubmitTime datetime NULL DEFAULT GETDATE(),
    PromotionCodeGroup tinyint NULL,
    PromotionType tinyint NOT NULL DEFAULT 0,
    PromotionPageID int NOT NULL DEFAULT 0,
    CrossPromotionInd varchar(1) NOT NULL DEFAULT 'N'
)
GO

CREATE TABLE dbo.PromotionCodeRecord (
    RecordID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PromotionCode varchar(10) NOT NULL,
    UserID int NOT NULL,
    UsedTime datetime NOT NULL DEFAULT GETDATE(),
    OrderID int NULL
)
GO

CREATE TABLE dbo.PromotionPage (
    PromotionPageID int NOT NULL PRIMARY KEY,
    PromotionPageTitle nvarchar(100) NOT NULL,
    Disable bit NOT NULL DEFAULT 0,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL
)
GO

CREATE TABLE dbo.PromotionPageGroup (
    PromotionPageGroupID int NOT NULL PRIMARY KEY,
    PromotionPageID int NOT NULL,
    PromotionPageGroupTitle nvarchar(100) NOT NULL,
    PromotionPageGroupOrder int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.PromotionPageProduct (
    PromotionPageGroupID int NOT NULL,
    ProductID int NOT NULL,
    ProductOrderID smallint NOT NULL DEFAULT 0,
    ExtendPrice decimal(18,2) NULL,
    PRIMARY KEY (PromotionPageGroupID, ProductID)
)
GO

CREATE TABLE dbo.ProviderType (
    ProviderTypeID tinyint NOT NULL PRIMARY KEY,
    ProviderTypeName nvarchar(50) NOT NULL,
    StableInventory bit NOT NULL DEFAULT 0,
    StableNumber int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.RechargeOrder (
    RechargeID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OrderID int NOT NULL,
    RechargeNumber varchar(50) NOT NULL,
    RechargeStatus tinyint NOT NULL DEFAULT 1,
    RechargeStaff varchar(50) NULL,
    RechargeTime datetime NULL
)
GO

CREATE TABLE dbo.ReCommendBrand (
    CategoryID int NOT NULL,
    BrandID int NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (CategoryID, BrandID)
)
GO

CREATE TABLE dbo.RecommendImages (
    ImgID int NOT NULL PRIMARY KEY,
    ImgTitle nvarchar(100) NOT NULL,
    ImgURL varchar(200) NOT NULL,
    LinkURL varchar(200) NULL,
    RankRate smallint NOT NULL DEFAULT 0,
    Type tinyint NOT NULL DEFAULT 0,
    CategoryID int NOT NULL DEFAULT 0,
    ImgPage tinyint NOT NULL,
    ShowDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.RecommendPage (
    PageID int NOT NULL PRIMARY KEY,
    PageName nvarchar(50) NOT NULL
)
GO

CREATE TABLE dbo.RetrievePassword (
    RetrieveID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID int NOT NULL,
    GUID varchar(50) NOT NULL,
    ApplicationDate datetime NOT NULL DEFAULT GETDATE(),
    UpdateDate datetime NULL
)
GO

CREATE TABLE dbo.SalePanicBuy (
    PanicbuyID int NOT NULL PRIMARY KEY,
    PanicbuyTitle nvarchar(100) NOT NULL,
    PanicbuyType tinyint NOT NULL DEFAULT 0,
    StartDate datetime NOT NULL,
    EndDate datetime NOT NULL,
    State tinyint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.SalePanicBuyGroup (
    GroupID int NOT NULL PRIMARY KEY,
    PanicbuyID int NOT NULL,
    GroupTitle nvarchar(100) NOT NULL,
    Sort int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.SalePanicBuyDetail (
    PanicbuyID int NOT NULL,
    SalePromotionID int NOT NULL,
    GroupID int NOT NULL,
    Sort int NOT NULL DEFAULT 0,
    PRIMARY KEY (PanicbuyID, SalePromotionID)
)
GO

CREATE TABLE dbo.SalePromotion (
    SalePromotionID int NOT NULL PRIMARY KEY,
    ProductID int NOT NULL,
    SalePromotionPrice decimal(18,2) NOT NULL,
    AllowQuantity smallint NOT NULL DEFAULT 0,
    BuyNumType smallint NOT NULL DEFAULT 0,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL,
    PromotionStatus tinyint NOT NULL DEFAULT 0,
    TotalQuantity int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.SalePromotionExtend (
    SalePromotionID int NOT NULL PRIMARY KEY,
    AllowTotalNum int NOT NULL DEFAULT 0,
    PanicbuyGroup smallint NOT NULL DEFAULT 0,
    sort int NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.ScoreProduct (
    ProductID int NOT NULL PRIMARY KEY,
    Score int NOT NULL,
    OrderID smallint NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.SecKill (
    SecKillId int NOT NULL PRIMARY KEY,
    ProductId int NOT NULL,
    SecKillPrice decimal(18,2) NOT NULL,
    StartDate date NOT NULL,
    EndDate date NOT NULL,
    StartTime time NOT NULL,
    EndTime time NOT NULL,
    Status char(1) NOT NULL DEFAULT 'A'
)
GO

CREATE TABLE dbo.ShelfDetail (
    ShelfID varchar(50) NOT NULL,
    LPNID int NOT NULL,
    WareHouse int NOT NULL,
    ProductID int NOT NULL,
    Quantity int NOT NULL DEFAULT 0,
    ReceivingPrice decimal(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (ShelfID, LPNID, WareHouse)
)
GO

CREATE TABLE dbo.SystemConfig (
    ConfigClass nvarchar(50) NOT NULL,
    ConfigName nvarchar(50) NOT NULL,
    ConfigValue nvarchar(500) NULL,
    PRIMARY KEY (ConfigClass, ConfigName)
)
GO

CREATE TABLE dbo.UserInfor (
    UserID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserEmail varchar(200) NULL,
    UserName varchar(200) NOT NULL,
    UserType tinyint NOT NULL DEFAULT 1,
    Sex bit NULL,
    Birthday datetime NULL,
    RecommendUser int NULL,
    Balance decimal(18,2) NOT NULL DEFAULT 0,
    CurrSocer decimal(18,2) NOT NULL DEFAULT 0,
    IsActivation bit NOT NULL DEFAULT 0,
    UserLabel char(1) NULL
)
GO

CREATE TABLE dbo.UserAddress (
    UserAddressID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID int NOT NULL,
    AddressTitle varchar(100) NULL,
    RealName varchar(200) NOT NULL,
    AreaID int NOT NULL,
    Address nvarchar(500) NOT NULL,
    Email varchar(50) NULL,
    Telephone varchar(100) NULL,
    Cellphone varchar(100) NULL,
    ZipCode varchar(50) NULL,
    IsDefault bit NOT NULL DEFAULT 0,
    IsDelete bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE dbo.UserBalanceRecord (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID int NOT NULL,
    UseAmount decimal(18,2) NOT NULL,
    IniAmount decimal(18,2) NOT NULL,
    AfterAmount decimal(18,2) NOT NULL,
    OrderID int NULL,
    CashCardID varchar(50) NULL,
    CurrSocer decimal(18,2) NULL,
    UseType tinyint NOT NULL,
    UseDate datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.UserScoreType (
    TypeID tinyint NOT NULL PRIMARY KEY,
    TypeName nvarchar(50) NOT NULL
)
GO

CREATE TABLE dbo.UserScoreRecord (
    UserScoreRecordID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserID int NOT NULL,
    Score decimal(18,2) NOT NULL,
    IniScore decimal(18,2) NOT NULL,
    AfterScore decimal(18,2) NOT NULL,
    RecordType tinyint NOT NULL,
    RecordTime datetime NOT NULL DEFAULT GETDATE(),
    OrderID int NULL,
    IsChecked char(1) NOT NULL DEFAULT 'Y'
)
GO

CREATE TABLE dbo.Wave (
    WaveID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DeliverID int NOT NULL,
    SubPlatform int NOT NULL,
    WaveStaff varchar(50) NULL,
    ActionStaff varchar(50) NULL,
    OrderCount int NOT NULL,
    Quantity int NOT NULL,
    WareHouse int NOT NULL,
    WaveTime datetime NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.WaveOrder (
    WaveID int NOT NULL,
    OrderID int NOT NULL,
    SubShelfNO int NOT NULL DEFAULT 1,
    PackCount int NOT NULL DEFAULT 1,
    IsCheck bit NOT NULL DEFAULT 0,
    WaveType tinyint NOT NULL DEFAULT 1,
    PRIMARY KEY (WaveID, OrderID)
)
GO

CREATE TABLE dbo.WaveDetail (
    WaveDetailID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    WaveID int NOT NULL,
    OrderDetailID int NOT NULL,
    ProductID int NOT NULL,
    ShelfID varchar(50) NOT NULL,
    Quantity smallint NOT NULL,
    LPNID int NOT NULL,
    SubShelfCheck bit NOT NULL,
    ProductCost decimal(18,2) NOT NULL
)
GO

CREATE TABLE dbo.WebPayTrans (
    PayTransId int NOT NULL PRIMARY KEY,
    OrderId int NOT NULL,
    PaymentId varchar(20) NOT NULL,
    PaymentTypeId tinyint NOT NULL,
    RequestTime datetime NOT NULL DEFAULT GETDATE(),
    RequestAmount decimal(18,2) NOT NULL,
    ResponseTime datetime NULL,
    ResponseAmount decimal(18,2) NULL,
    BankTranSerialNum varchar(50) NULL,
    BankMessage nvarchar(1000) NULL,
    Status char(1) NULL
)
GO

CREATE TABLE dbo.WebPayNotifyLog (
    LogID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PaymentId varchar(20) NULL,
    PayTransId int NULL,
    PaymentTypeId tinyint NULL,
    NotifyContent varchar(max) NULL,
    VerifyResult varchar(200) NULL,
    NotifyTime datetime NOT NULL DEFAULT GETDATE()
)
GO

/* ---------- views ---------- */

CREATE VIEW dbo.InventoryView AS
SELECT ProductID, SUM(Inventory) AS Inventory
FROM dbo.Inventory
GROUP BY ProductID
GO

CREATE VIEW dbo.OrdersView AS
SELECT o.OrderID, o.OrderUser, o.OrderStatus,
       CASE o.OrderStatus WHEN 1 THEN N'待确认' WHEN 2 THEN N'已确认' WHEN 5 THEN N'已完成'
            WHEN 10 THEN N'已取消' ELSE N'处理中' END AS OrderStatusName,
       o.OrderType, o.PaymentType, o.PaymentStatus,
       CASE WHEN o.PaymentStatus > 2 THEN N'已支付' ELSE N'未支付' END AS PaymentStatusName,
       o.PaymentDate, o.OrderTime, o.ConfirmTime, o.DeliverTime, o.TotalAmount, o.PayAmount,
       o.UsedBalance, o.UserAddress, o.DeliverID, o.DeliverAmount, o.DeliverStatus,
       o.TotalWeight, o.OrderSocre, o.ShowPrice, o.WareHouse
FROM dbo.Orders o
GO

CREATE VIEW dbo.ProductBaseView AS
SELECT ProductID, ProductName, ProductDesc, SaleType, SalePrice, MarketPrice, CategoryID, BrandID
FROM dbo.Product
GO

CREATE VIEW dbo.productView AS
SELECT p.ProductID, p.ProductName, p.ProductSpec, p.CategoryID, c.CategoryName
FROM dbo.Product p
LEFT JOIN dbo.Category c ON c.CategoryID = p.CategoryID
GO

CREATE VIEW dbo.ProductWebView AS
SELECT p.ProductID, p.ProductName, p.ProductDesc, p.ProductSpec, p.KeyWord, p.ListOrderID,
       p.BrandID, p.CategoryID, p.MarketPrice, p.IsGift, p.CanVIP, c.CategoryName, b.BrandName,
       p.SaleType, p.SalePrice,
       ISNULL(sp.SalePromotionPrice, 0) AS salepromotionprice,
       ISNULL(iv.Inventory, 0) AS inverntory,
       ISNULL(pp.Size40, 0) AS Size40, ISNULL(pp.Size80, 0) AS Size80,
       ISNULL(pp.Size125, 0) AS Size125, ISNULL(pp.Size220, 0) AS Size220,
       p.UnitWeight, p.UnitDesc,
       ISNULL(pc.AverageRank, 0) AS AverageRank, ISNULL(pc.CommentTotal, 0) AS CommentTotal
FROM dbo.Product p
LEFT JOIN dbo.Category c ON c.CategoryID = p.CategoryID
LEFT JOIN dbo.Brand b ON b.BrandID = p.BrandID
LEFT JOIN dbo.ProductPicture pp ON pp.ProductID = p.ProductID AND pp.OrderID = 1
LEFT JOIN dbo.InventoryView iv ON iv.ProductID = p.ProductID
LEFT JOIN (SELECT ProductID, MIN(SalePromotionPrice) AS SalePromotionPrice
           FROM dbo.SalePromotion
           WHERE PromotionStatus = 1 AND StartTime <= GETDATE() AND EndTime > GETDATE()
           GROUP BY ProductID) sp ON sp.ProductID = p.ProductID
LEFT JOIN (SELECT ProductID, CAST(AVG(RankRate) AS tinyint) AS AverageRank, COUNT(*) AS CommentTotal
           FROM dbo.ProductComment
           WHERE CommentState > 1
           GROUP BY ProductID) pc ON pc.ProductID = p.ProductID
WHERE p.AllowSale = 1
GO

/* ---------- table-valued functions ---------- */

-- One row (column ID) per element of @list; up to 101 elements (default recursion limit).
CREATE FUNCTION dbo.F_split (@list nvarchar(4000), @separator nvarchar(10))
RETURNS TABLE
AS
RETURN
WITH parts (StartPos, EndPos) AS (
    SELECT CAST(1 AS int), CAST(CHARINDEX(@separator, @list + @separator) AS int)
    UNION ALL
    SELECT CAST(EndPos + LEN(@separator) AS int),
           CAST(CHARINDEX(@separator, @list + @separator, EndPos + LEN(@separator)) AS int)
    FROM parts
    WHERE EndPos <= LEN(@list)
)
SELECT LTRIM(RTRIM(SUBSTRING(@list, StartPos, EndPos - StartPos))) AS ID
FROM parts
GO

-- The area of a user address and all its ancestors.
CREATE FUNCTION dbo.f_GetUserAddressParentArea (@userAddressID int)
RETURNS TABLE
AS
RETURN
WITH area (AreaID, AreaName, AreaLevel, ParentID) AS (
    SELECT a.AreaID, a.AreaName, a.AreaLevel, a.ParentID
    FROM dbo.Areas a
    INNER JOIN dbo.UserAddress ua ON ua.AreaID = a.AreaID
    WHERE ua.UserAddressID = @userAddressID
    UNION ALL
    SELECT a.AreaID, a.AreaName, a.AreaLevel, a.ParentID
    FROM dbo.Areas a
    INNER JOIN area c ON a.AreaID = c.ParentID
)
SELECT AreaID, AreaName, AreaLevel, ParentID
FROM area
GO

/* ---------- stored procedures ---------- */

-- Next number for TableName.ColName (first one is @BaseValue), kept in dbo.IdServer.
CREATE PROCEDURE dbo.IdServer_GetMaxNumber
    @TableName varchar(128),
    @ColName varchar(128),
    @FirstNumber varchar(20) OUTPUT,
    @BaseValue int = 1000
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @next int
    IF NOT EXISTS (SELECT * FROM dbo.IdServer WHERE TableName = @TableName AND ColName = @ColName)
        INSERT INTO dbo.IdServer (TableName, ColName, MaxNumber)
        VALUES (@TableName, @ColName, @BaseValue - 1)
    UPDATE dbo.IdServer
    SET @next = MaxNumber = MaxNumber + 1
    WHERE TableName = @TableName AND ColName = @ColName
    SET @FirstNumber = CAST(@next AS varchar(20))
END
GO

-- Unique id: the next counter value followed by four random digits.
CREATE PROCEDURE dbo.IdServer_GetRandomUniqeId
    @TableName varchar(128),
    @ColName varchar(128),
    @FirstNo varchar(20) OUTPUT,
    @BaseValue int = 1000
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @no varchar(20)
    EXEC dbo.IdServer_GetMaxNumber @TableName, @ColName, @no OUTPUT, @BaseValue
    SET @FirstNo = @no + RIGHT('000' + CAST(CAST(RAND() * 10000 AS int) AS varchar(4)), 4)
END
GO

-- Inserts an order; the first result set is the new OrderID.
CREATE PROCEDURE dbo.SP_Orders_Insert
    @OrderUser int,
    @OrderStatus tinyint,
    @OrderType tinyint = 1,
    @PaymentType tinyint,
    @OrderTime datetime,
    @ConfirmTime datetime = NULL,
    @SystemConfirmTime datetime = NULL,
    @DeliverTime datetime = NULL,
    @PaymentStatus tinyint,
    @TotalAmount decimal(18,2),
    @PayAmount decimal(18,2),
    @UsedBalance decimal(18,2),
    @UserAddress int,
    @DeliverID tinyint,
    @DeliverAmount decimal(18,2),
    @DeliverStatus tinyint,
    @TotalWeight decimal(18,3),
    @RequestTime varchar(50) = NULL,
    @RequestContent varchar(1000) = NULL,
    @OrderSocre int,
    @ShowPrice bit = 1,
    @WareHouse smallint = 0
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO dbo.Orders (OrderUser, OrderStatus, OrderType, PaymentType, OrderTime, ConfirmTime,
        SystemConfirmTime, DeliverTime, PaymentStatus, TotalAmount, PayAmount, UsedBalance,
        UserAddress, DeliverID, DeliverAmount, DeliverStatus, TotalWeight, RequestTime,
        RequestContent, OrderSocre, ShowPrice, WareHouse)
    VALUES (@OrderUser, @OrderStatus, ISNULL(@OrderType, 1), @PaymentType, ISNULL(@OrderTime, GETDATE()),
        @ConfirmTime, @SystemConfirmTime, @DeliverTime, @PaymentStatus, @TotalAmount, @PayAmount,
        @UsedBalance, @UserAddress, @DeliverID, @DeliverAmount, @DeliverStatus, @TotalWeight,
        @RequestTime, @RequestContent, @OrderSocre, ISNULL(@ShowPrice, 1), ISNULL(@WareHouse, 0))
    SELECT CAST(SCOPE_IDENTITY() AS int) AS OrderID
END
GO

-- Marks an order paid (PaymentStatus 3; the code treats PaymentStatus > 2 as paid).
-- No NOCOUNT: the caller returns the rows affected.
CREATE PROCEDURE dbo.SP_Order_UpdatePaymentStatus
    @orderID int,
    @PaymentDate datetime
AS
BEGIN
    UPDATE dbo.Orders
    SET PaymentStatus = 3, PaymentDate = ISNULL(PaymentDate, @PaymentDate)
    WHERE OrderID = @orderID
END
GO

-- The area and its ancestors, lowest level first.
CREATE PROCEDURE dbo.SP_Areas_Detail
    @areasID int
AS
BEGIN
    SET NOCOUNT ON;
    WITH area (AreaID, AreaName, AreaLevel, ParentID, AreaDetail) AS (
        SELECT AreaID, AreaName, AreaLevel, ParentID, AreaDetail
        FROM dbo.Areas
        WHERE AreaID = @areasID
        UNION ALL
        SELECT a.AreaID, a.AreaName, a.AreaLevel, a.ParentID, a.AreaDetail
        FROM dbo.Areas a
        INNER JOIN area c ON a.AreaID = c.ParentID
    )
    SELECT AreaID, AreaName, AreaLevel, ParentID, AreaDetail
    FROM area
    ORDER BY AreaLevel DESC
END
GO

-- Commission of a CPS order: goods amount times the partner's ComRate.
CREATE PROCEDURE dbo.SP_CPSOrders_InsertDetail
    @OrderID int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @rate decimal(5,4), @amount decimal(18,2)
    SELECT @rate = p.ComRate
    FROM dbo.CPSOrders c INNER JOIN dbo.CPSPartner p ON p.PartnerID = c.PartnerID
    WHERE c.OrderID = @OrderID
    SELECT @amount = SUM(Amount) FROM dbo.OrderDetail WHERE OrderID = @OrderID
    UPDATE dbo.CPSOrders
    SET ComAmount = ROUND(ISNULL(@amount, 0) * ISNULL(@rate, 0), 2), ComStatus = 0
    WHERE OrderID = @OrderID
END
GO

-- @result: 0 vote recorded, 1 IP has 30 votes today, 2 user has 3 votes today,
-- 3 user not activated, 4 unknown user or contestant.
CREATE PROCEDURE dbo.SP_VoteGirl
    @beautyID int,
    @voteIP varchar(50),
    @userID int,
    @result int OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @result = 4
    IF NOT EXISTS (SELECT * FROM dbo.UserInfor WHERE UserID = @userID)
        OR NOT EXISTS (SELECT * FROM dbo.BeautyContestUser WHERE BeautyID = @beautyID AND isShow = 1)
        RETURN
    IF EXISTS (SELECT * FROM dbo.UserInfor WHERE UserID = @userID AND IsActivation = 0)
    BEGIN
        SET @result = 3
        RETURN
    END
    IF (SELECT COUNT(*) FROM dbo.BeautyContestVote
        WHERE VoteIP = @voteIP AND DATEDIFF(day, votetime, GETDATE()) = 0) >= 30
    BEGIN
        SET @result = 1
        RETURN
    END
    IF (SELECT COUNT(*) FROM dbo.BeautyContestVote
        WHERE UserID = @userID AND DATEDIFF(day, votetime, GETDATE()) = 0) >= 3
    BEGIN
        SET @result = 2
        RETURN
    END
    INSERT INTO dbo.BeautyContestVote (BeautyID, UserID, VoteIP, VoteCount, votetime)
    VALUES (@beautyID, @userID, @voteIP, 1, GETDATE())
    SET @result = 0
END
GO

-- Completes a member's profile and adds the given address (rows affected go back to the caller).
CREATE PROCEDURE dbo.SP_UserInfo_PerfectUserInfo
    @userName varchar(200),
    @sex bit = NULL,
    @birthday datetime = NULL,
    @recommendUser varchar(200) = NULL,
    @userType tinyint = NULL,
    @realName varchar(200) = NULL,
    @areaID int = NULL,
    @address varchar(500) = NULL,
    @telephone varchar(100) = NULL,
    @cellPhone varchar(100) = NULL,
    @zipCode varchar(50) = NULL,
    @isDefault bit = NULL
AS
BEGIN
    DECLARE @userID int, @recommendID int
    SELECT @userID = UserID FROM dbo.UserInfor WHERE UserName = @userName
    IF @userID IS NULL
        RETURN
    SELECT @recommendID = UserID FROM dbo.UserInfor WHERE UserName = @recommendUser
    UPDATE dbo.UserInfor
    SET Sex = ISNULL(@sex, Sex), Birthday = ISNULL(@birthday, Birthday),
        RecommendUser = ISNULL(@recommendID, RecommendUser), UserType = ISNULL(@userType, UserType)
    WHERE UserID = @userID
    IF ISNULL(@address, '') <> '' AND ISNULL(@areaID, 0) > 0
    BEGIN
        IF ISNULL(@isDefault, 1) = 1
            UPDATE dbo.UserAddress SET IsDefault = 0 WHERE UserID = @userID AND IsDefault = 1
        INSERT INTO dbo.UserAddress (UserID, RealName, AreaID, Address, Telephone, Cellphone, ZipCode, IsDefault)
        VALUES (@userID, ISNULL(@realName, ''), @areaID, @address, @telephone, @cellPhone, @zipCode, ISNULL(@isDefault, 1))
    END
END
GO

-- Tops up a member's balance with an unused cash card; returns the new balance record
-- (an empty set when the member or the card is not valid).
CREATE PROCEDURE dbo.SP_UserInfo_BalanceRecord
    @cardID varchar(50),
    @userName varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @userID int, @balance decimal(18,2), @score decimal(18,2), @amount decimal(18,2), @id int
    SELECT @userID = UserID, @balance = Balance, @score = CurrSocer FROM dbo.UserInfor WHERE UserName = @userName
    SELECT @amount = CardAmount FROM dbo.CashCard WHERE CashCardID = @cardID AND IsUsed = 0
    IF @userID IS NOT NULL AND @amount IS NOT NULL
    BEGIN
        UPDATE dbo.CashCard SET IsUsed = 1, UserID = @userID, UsedTime = GETDATE() WHERE CashCardID = @cardID
        UPDATE dbo.UserInfor SET Balance = Balance + @amount WHERE UserID = @userID
        INSERT INTO dbo.UserBalanceRecord (UserID, UseAmount, IniAmount, AfterAmount, CashCardID, CurrSocer, UseType, UseDate)
        VALUES (@userID, @amount, @balance, @balance + @amount, @cardID, @score, 1, GETDATE())
        SET @id = SCOPE_IDENTITY()
    END
    SELECT ID, UserID, UseAmount, IniAmount, AfterAmount, OrderID, CashCardID, CurrSocer, UseType, UseDate
    FROM dbo.UserBalanceRecord
    WHERE ID = @id
END
GO

-- Converts points to balance (100 points = 1.00); returns the new balance record
-- (an empty set when the member is unknown or has too few points).
CREATE PROCEDURE dbo.SP_UserInfo_ScoreBalanceRecord
    @useIntegral varchar(50),
    @userName varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @userID int, @balance decimal(18,2), @score decimal(18,2), @points decimal(18,2),
            @amount decimal(18,2), @id int
    SET @points = CAST(@useIntegral AS decimal(18,2))
    SELECT @userID = UserID, @balance = Balance, @score = CurrSocer FROM dbo.UserInfor WHERE UserName = @userName
    IF @userID IS NOT NULL AND @points > 0 AND @score >= @points
    BEGIN
        SET @amount = ROUND(@points / 100, 2)
        UPDATE dbo.UserInfor SET CurrSocer = CurrSocer - @points, Balance = Balance + @amount WHERE UserID = @userID
        INSERT INTO dbo.UserScoreRecord (UserID, Score, IniScore, AfterScore, RecordType, RecordTime, IsChecked)
        VALUES (@userID, @points, @score, @score - @points, 2, GETDATE(), 'Y')
        INSERT INTO dbo.UserBalanceRecord (UserID, UseAmount, IniAmount, AfterAmount, CurrSocer, UseType, UseDate)
        VALUES (@userID, @amount, @balance, @balance + @amount, @score, 5, GETDATE())
        SET @id = SCOPE_IDENTITY()
    END
    SELECT ID, UserID, UseAmount, IniAmount, AfterAmount, OrderID, CashCardID, CurrSocer, UseType, UseDate
    FROM dbo.UserBalanceRecord
    WHERE ID = @id
END
GO

-- Issues a new coupon code (counter plus three random digits) and returns it in @PromotionCode.
CREATE PROCEDURE dbo.SP_InsertPromotionCode
    @PromotionCode varchar(10) OUTPUT,
    @PromotionTitle varchar(50),
    @StartTime datetime,
    @EndTime datetime,
    @UsedLimit int,
    @PromotionCodeStatus tinyint,
    @PromotionAmount decimal(18,2),
    @OrderAmount decimal(18,2),
    @OrderRecordDays int,
    @OrderRecordSumAmount decimal(18,2),
    @AllowReUsed bit,
    @PromotionCodeGroup tinyint = NULL,
    @PromotionType tinyint
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @no varchar(20)
    EXEC dbo.IdServer_GetMaxNumber 'PromotionCode', 'PromotionCode', @no OUTPUT, 100000
    SET @PromotionCode = @no + RIGHT('00' + CAST(CAST(RAND() * 1000 AS int) AS varchar(3)), 3)
    INSERT INTO dbo.PromotionCode (PromotionCode, PromotionTitle, StartTime, EndTime, UsedLimit,
        PromotionCodeStatus, PromotionAmount, OrderAmount, OrderRecordDays, OrderRecordSumAmount,
        AllowReUsed, SubmitTime, PromotionCodeGroup, PromotionType)
    VALUES (@PromotionCode, @PromotionTitle, @StartTime, @EndTime, @UsedLimit,
        @PromotionCodeStatus, @PromotionAmount, @OrderAmount, @OrderRecordDays, @OrderRecordSumAmount,
        @AllowReUsed, GETDATE(), @PromotionCodeGroup, @PromotionType)
END
GO

-- Records a points change (@type 2 removes points, any other type adds them);
-- the member's points change only for checked records (IsChecked 'Y').
CREATE PROCEDURE dbo.SP_Customer_ManagerCurrSocer
    @userID int,
    @userScore decimal(18,2),
    @type tinyint,
    @IsChecked char(1) = 'Y'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @score decimal(18,2), @change decimal(18,2)
    SELECT @score = CurrSocer FROM dbo.UserInfor WHERE UserID = @userID
    IF @score IS NULL
        RETURN
    SET @change = CASE WHEN @type = 2 THEN -ABS(@userScore) ELSE ABS(@userScore) END
    IF ISNULL(@IsChecked, 'Y') = 'Y'
        UPDATE dbo.UserInfor SET CurrSocer = CurrSocer + @change WHERE UserID = @userID
    INSERT INTO dbo.UserScoreRecord (UserID, Score, IniScore, AfterScore, RecordType, RecordTime, IsChecked)
    VALUES (@userID, ABS(@userScore), @score, @score + @change, @type, GETDATE(), ISNULL(@IsChecked, 'Y'))
END
GO

-- Starts a password reset for a member found by name or e-mail; returns that member
-- (an empty set when there is none).
CREATE PROCEDURE dbo.SP_RetrievePassword_Insert
    @nameOReamil varchar(100),
    @guid varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @userID int
    SELECT TOP(1) @userID = UserID FROM dbo.UserInfor
    WHERE UserName = @nameOReamil OR UserEmail = @nameOReamil
    ORDER BY UserID
    IF @userID IS NOT NULL
        INSERT INTO dbo.RetrievePassword (UserID, GUID, ApplicationDate)
        VALUES (@userID, @guid, GETDATE())
    SELECT UserID, UserName, UserEmail FROM dbo.UserInfor WHERE UserID = @userID
END
GO

-- Creates a picking wave; the first result set is the new WaveID.
CREATE PROCEDURE dbo.SP_VirtualMakeWave
    @DeliverID int,
    @subPlantform int,
    @WaveStaff varchar(50),
    @ActionStaff varchar(50),
    @OrderCount int,
    @quantity int,
    @WareHouse int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO dbo.Wave (DeliverID, SubPlatform, WaveStaff, ActionStaff, OrderCount, Quantity, WareHouse, WaveTime)
    VALUES (@DeliverID, @subPlantform, @WaveStaff, @ActionStaff, @OrderCount, @quantity, @WareHouse, GETDATE())
    SELECT CAST(SCOPE_IDENTITY() AS int) AS WaveID
END
GO

-- The order's lines, then the shelf stock of those products in the warehouse (oldest LPN first).
CREATE PROCEDURE dbo.SP_GetOrderAndShelfDetail
    @OrderID int,
    @WareHouse int
AS
BEGIN
    SET NOCOUNT ON
    SELECT OrderDetailID, ProductID, Quantity
    FROM dbo.OrderDetail
    WHERE OrderID = @OrderID
    SELECT ProductID, Quantity, LPNID, ShelfID, ReceivingPrice
    FROM dbo.ShelfDetail
    WHERE WareHouse = @WareHouse AND Quantity > 0
      AND ProductID IN (SELECT ProductID FROM dbo.OrderDetail WHERE OrderID = @OrderID)
    ORDER BY ProductID, LPNID
END
GO
