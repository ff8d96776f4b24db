-- GARMEREL - esquema das consultas SQL (ConsSQL) e do leitor de RSS, MariaDB.
-- Tabelas lidas por SOLRITRAConsSQLItem, SOLRITRAConsSQLModule e StoredProcedures:
-- GCONSSQL (consultas SQL salvas), GCONSSQLCAMPOS (títulos das colunas), GCONSSQLPARAMETROS (parâmetros :PARAM),
-- GCONSSQLSTOREDPROCS (procedures executadas antes/depois), GDBCONNECTION (conexões externas das consultas).
-- Tabelas do leitor de RSS (RMSRSSReaderData): GRSSCANALUSUARIO, GRSSITEMUSUARIO, GRSSCONFIGUSUARIO.
-- Tabelas dos canais RSS publicados (RMSRSSFeederModule/RMSRSSFeederServer): GCANALRSS, GFONTERSS (fontes: consulta
-- SQL que gera os itens), GFONTERSSPARAMS (parâmetros das fontes) e GCANALRSSPERFILPERMIS (perfis que leem o canal).

-- Conexões externas usadas pelas consultas (GCONSSQL.IDDBCONNECTION); CONNECTIONSTRING criptografada
CREATE TABLE IF NOT EXISTS GDBCONNECTION (
    ID               INT           NOT NULL,
    NOME             VARCHAR(100)  NULL,
    DATAPROVIDER     VARCHAR(255)  NULL,
    CONNECTIONSTRING TEXT          NULL,
    SECURITYPROVIDER INT           NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (ID)
);

-- Consultas SQL salvas
CREATE TABLE IF NOT EXISTS GCONSSQL (
    CODCOLIGADA         SMALLINT      NOT NULL,
    APLICACAO           CHAR(1)       NOT NULL,
    CODSENTENCA         VARCHAR(16)   NOT NULL,
    TITULO              VARCHAR(60)   NULL,
    SENTENCA            TEXT          NULL,
    TAMANHO             INT           NULL,
    DISPONIVEL          SMALLINT      NULL,
    IDGRUPO             INT           NULL,
    NIVEL               INT           NULL,
    DTULTALTERACAO      DATETIME      NULL,
    USRULTALTERACAO     VARCHAR(20)   NULL,
    DISPONIVELFILTRO    SMALLINT      NULL,
    DISPONIVELRELATORIO SMALLINT      NULL,
    DISPONIVELVISAO     SMALLINT      NULL,
    IDDBCONNECTION      INT           NULL,
    PODEALTERAR         SMALLINT      NULL,
    PODEEXCLUIR         SMALLINT      NULL,
    DISPONIVELMENU      SMALLINT      NULL,
    GUID                VARCHAR(36)   NULL,
    SEMSEGESTENDIDA     SMALLINT      NULL,
    SEMSEGCOLUNAS       SMALLINT      NULL,
    VERSAO              VARCHAR(20)   NULL,
    CONTROLE            VARCHAR(20)   NULL,
    RECCREATEDBY        VARCHAR(50)   NULL,
    RECCREATEDON        DATETIME      NULL,
    RECMODIFIEDBY       VARCHAR(50)   NULL,
    RECMODIFIEDON       DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, APLICACAO, CODSENTENCA)
);

-- Títulos das colunas do resultado de uma consulta
CREATE TABLE IF NOT EXISTS GCONSSQLCAMPOS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    APLICACAO        CHAR(1)       NOT NULL,
    CODSENTENCA      VARCHAR(16)   NOT NULL,
    COLUNA           VARCHAR(100)  NOT NULL,
    DESCRICAO        VARCHAR(100)  NULL,
    TIPO             INT           NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, APLICACAO, CODSENTENCA, COLUNA)
);

-- Parâmetros (:NOME) de uma consulta; TIPO é o tipo do parâmetro
CREATE TABLE IF NOT EXISTS GCONSSQLPARAMETROS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    APLICACAO        CHAR(1)       NOT NULL,
    CODSENTENCA      VARCHAR(16)   NOT NULL,
    NOME             VARCHAR(100)  NOT NULL,
    DESCRICAO        VARCHAR(100)  NULL,
    TIPO             INT           NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, APLICACAO, CODSENTENCA, NOME)
);

-- Stored procedures de uma consulta; TIPO: 0 = antes (BeforeExecuteQuery), 1 = depois (AfterExecuteQuery)
CREATE TABLE IF NOT EXISTS GCONSSQLSTOREDPROCS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    APLICACAO        CHAR(1)       NOT NULL,
    CODSENTENCA      VARCHAR(16)   NOT NULL,
    NOME             VARCHAR(128)  NOT NULL,
    TIPO             INT           NOT NULL,
    ORDEM            INT           NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, APLICACAO, CODSENTENCA, NOME, TIPO)
);

-- Canais RSS assinados por usuário; ENVIAREMAIL/SINCRONIZARCANAL/FAVORITO: 'T'/'F'
CREATE TABLE IF NOT EXISTS GRSSCANALUSUARIO (
    CODUSUARIO       VARCHAR(20)   NOT NULL,
    IDCANAL          INT           NOT NULL,
    URLCANAL         VARCHAR(500)  NULL,
    LOGIN            VARCHAR(50)   NULL,
    SENHA            VARCHAR(100)  NULL,
    ENVIAREMAIL      CHAR(1)       NULL,
    TITULOCANAL      VARCHAR(100)  NULL,
    SINCRONIZARCANAL CHAR(1)       NULL,
    FAVORITO         CHAR(1)       NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODUSUARIO, IDCANAL)
);

-- Itens lidos dos canais; STATUS: 1 = novo, 3 = lido, 4 = excluído
CREATE TABLE IF NOT EXISTS GRSSITEMUSUARIO (
    IDITEM           INT           NOT NULL,
    CODUSUARIO       VARCHAR(20)   NOT NULL,
    STATUS           INT           NULL,
    IDCANAL          INT           NULL,
    URL              VARCHAR(500)  NULL,
    TITULO           VARCHAR(100)  NULL,
    DESCRICAO        VARCHAR(500)  NULL,
    DATAPUBLICACAO   DATETIME      NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (IDITEM)
);

-- Configuração do leitor por usuário (minutos de atualização, segundos do aviso, proxy, iniciar ao logar 'T'/'F')
CREATE TABLE IF NOT EXISTS GRSSCONFIGUSUARIO (
    CODUSUARIO       VARCHAR(20)   NOT NULL,
    TEMPOREFRESH     INT           NULL,
    TEMPOPOPUP       INT           NULL,
    PROXYENDERECO    VARCHAR(50)   NULL,
    PROXYPORTA       INT           NULL,
    INICIARAOLOGAR   CHAR(1)       NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODUSUARIO)
);

-- Canais RSS publicados pelo servidor
CREATE TABLE IF NOT EXISTS GCANALRSS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    ID               INT           NOT NULL,
    TITULO           VARCHAR(100)  NULL,
    DESCRICAO        VARCHAR(500)  NULL,
    URL              VARCHAR(500)  NULL,
    IDIMAGEM         INT           NULL,
    PODEALTERAR      SMALLINT      NULL,
    PODEEXCLUIR      SMALLINT      NULL,
    VERSAO           VARCHAR(20)   NULL,
    GUID             VARCHAR(36)   NULL,
    CONTROLE         VARCHAR(20)   NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, ID)
);

-- Fontes de um canal: a consulta SQL de alerta gera um item por linha; TITULO/DESCRICAO são formatos ({0}...);
-- o link do item é a consulta de leitura ou URLLEITURA
CREATE TABLE IF NOT EXISTS GFONTERSS (
    CODCOLIGADA         SMALLINT      NOT NULL,
    IDCANAL             INT           NOT NULL,
    ID                  INT           NOT NULL,
    ACTIONFONTEALERTA   VARCHAR(100)  NULL,
    CODCOLCONSALERTA    SMALLINT      NULL,
    CODAPLICCONSALERTA  CHAR(1)       NULL,
    CODCONSALERTA       VARCHAR(16)   NULL,
    CODCOLFILTROALERTA  SMALLINT      NULL,
    IDFILTROALERTA      INT           NULL,
    TITULO              VARCHAR(100)  NULL,
    DESCRICAO           VARCHAR(500)  NULL,
    CODCOLCONSLEITURA   SMALLINT      NULL,
    CODAPLICCONSLEITURA CHAR(1)       NULL,
    CODCONSLEITURA      VARCHAR(16)   NULL,
    URLLEITURA          VARCHAR(500)  NULL,
    RECCREATEDBY        VARCHAR(50)   NULL,
    RECCREATEDON        DATETIME      NULL,
    RECMODIFIEDBY       VARCHAR(50)   NULL,
    RECMODIFIEDON       DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, ID)
);

-- Parâmetros das fontes; TIPO (SOLRITRAFeedValueType): 0 = chave/parâmetros da consulta, 1 = título, 2 = descrição,
-- 3 = URL, 4 = data de publicação; VALOR: constante, $RSS_USER$, $RSS_USER_LAST_COL$, $RSS_READING_DATE$ ou $RSS_Field$COLUNA
CREATE TABLE IF NOT EXISTS GFONTERSSPARAMS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    IDFONTE          INT           NOT NULL,
    ID               INT           NOT NULL,
    TIPO             SMALLINT      NOT NULL,
    NOME             VARCHAR(100)  NULL,
    VALOR            VARCHAR(255)  NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, IDFONTE, ID)
);

-- Perfis que podem ler um canal (canal sem perfis: leitura anônima)
CREATE TABLE IF NOT EXISTS GCANALRSSPERFILPERMIS (
    CODCOLIGADA      SMALLINT      NOT NULL,
    IDCANAL          INT           NOT NULL,
    CODSISTEMAPERFIL CHAR(1)       NOT NULL,
    CODPERFIL        VARCHAR(30)   NOT NULL,
    RECCREATEDBY     VARCHAR(50)   NULL,
    RECCREATEDON     DATETIME      NULL,
    RECMODIFIEDBY    VARCHAR(50)   NULL,
    RECMODIFIEDON    DATETIME      NULL,
    PRIMARY KEY (CODCOLIGADA, IDCANAL, CODSISTEMAPERFIL, CODPERFIL)
);

-- Última coligada do usuário, lida por SOLRITRAContextServer.GetLastColigada (o canal RSS formata os itens com ela)
ALTER TABLE GUSUARIO ADD COLUMN IF NOT EXISTS ULTIMACOLIGADA SMALLINT NULL;
