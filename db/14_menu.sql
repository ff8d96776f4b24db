-- GARMEREL - esquema do menu (G14), MariaDB.
-- Tabelas lidas pelo SOLRITRAMenuServer, SOLRITRAMenuServerMetadataServer e SOLRITRAMenuBaseController:
-- GMODULO (módulos), GSEGMENTO (segmentos dos módulos), GMENU (controladores de menu por módulo),
-- GMENUCUSTOM (customização dos menus web) e GMENUHTML (menu HTML).

-- Segmentos a que pertencem os módulos
CREATE TABLE IF NOT EXISTS GSEGMENTO (
    IDSEGMENTO       INT           NOT NULL,
    SEGMENTOCAPTION  VARCHAR(100)  NULL,
    PRIMARY KEY (IDSEGMENTO)
);

-- Módulos do sistema; CLASSNAME é a classe do ribbon do módulo (GMENU.CLASSNAMERIBBON)
CREATE TABLE IF NOT EXISTS GMODULO (
    CODSISTEMA       VARCHAR(2)    NOT NULL,
    CLASSNAME        VARCHAR(255)  NOT NULL,
    MODULECAPTION    VARCHAR(100)  NULL,
    IDSEGMENTO       INT           NULL,
    LOADORDER        INT           NULL,
    ACTIVE           SMALLINT      NOT NULL DEFAULT 1,
    PERMISSOES       CHAR(1)       NULL,
    PRIMARY KEY (CODSISTEMA, CLASSNAME)
);

-- Controladores de menu; MENUTYPE: 0 = WIN, 1 = WEB, 2 = PROFILER (SOLRITRAMenuServerTypeEnum)
CREATE TABLE IF NOT EXISTS GMENU (
    TAGMENU          INT           NOT NULL,
    CODSISTEMA       VARCHAR(2)    NOT NULL,
    ASSEMBLYNAME     VARCHAR(255)  NOT NULL,
    CLASSNAME        VARCHAR(255)  NOT NULL,
    CLASSNAMERIBBON  VARCHAR(255)  NULL,
    MENUTYPE         SMALLINT      NOT NULL DEFAULT 0,
    PRIMARY KEY (TAGMENU)
);

-- Customização dos menus web: cada linha altera (MENUTYPE = 0) ou cria (MENUTYPE = 1)
-- uma página, grupo ou item do controlador IDCONTROLLER, sob o elemento PARENTID
CREATE TABLE IF NOT EXISTS GMENUCUSTOM (
    IDCONTROLLER     VARCHAR(255)  NOT NULL,
    ID               VARCHAR(255)  NOT NULL,
    PARENTID         VARCHAR(255)  NULL,
    CAPTION          VARCHAR(255)  NULL,
    DESCRIPTION      VARCHAR(255)  NULL,
    IMAGEURL         VARCHAR(500)  NULL,
    NAVIGATEURL      VARCHAR(500)  NULL,
    TAG              VARCHAR(50)   NULL,
    ACTIONID         VARCHAR(255)  NULL,
    VISIBLE          SMALLINT      NOT NULL DEFAULT 1,
    LOADONINIT       SMALLINT      NOT NULL DEFAULT 0,
    EDITSIBLINGITEM  SMALLINT      NOT NULL DEFAULT 0,
    POSITION         SMALLINT      NULL,
    MENUTYPE         SMALLINT      NOT NULL DEFAULT 0,
    PRIMARY KEY (IDCONTROLLER, ID)
);

-- Menu HTML; PARENTID = '0' na raiz; ISPOLICY: '0' = opção, '1' = política (lida como texto)
CREATE TABLE IF NOT EXISTS GMENUHTML (
    ID               VARCHAR(50)   NOT NULL,
    PARENTID         VARCHAR(50)   NOT NULL DEFAULT '0',
    CODSISTEMA       VARCHAR(2)    NULL,
    CAPTION          VARCHAR(255)  NULL,
    PATH             VARCHAR(500)  NULL,
    SECURITYID       VARCHAR(50)   NULL,
    EXECUTIONID      VARCHAR(50)   NULL,
    ISPOLICY         VARCHAR(1)    NOT NULL DEFAULT '0',
    PRIMARY KEY (ID)
);
