-- Área 24: serviços em segundo plano (notify servers), alertas e histórico de gráficos (issue 20, grupo G18).
-- GNOTIFYSERVEREXECUTION: controlador eleito de cada executor de notify server (um servidor por executor e alias),
-- lido e gravado por NotifyServer/Infra/ControllerRepository.
-- CREATE TABLE IF NOT EXISTS: outras áreas podem criar as mesmas tabelas.

CREATE TABLE IF NOT EXISTS GNOTIFYSERVEREXECUTION (
  NOTIFYSERVERNAME VARCHAR(100) NOT NULL,
  EXECUTORNAME VARCHAR(100) NOT NULL,
  SERVERNAME VARCHAR(100) NULL,
  LASTPOOLDATE DATETIME NULL,
  RECCREATEDBY VARCHAR(50) NULL,
  RECCREATEDON DATETIME NULL,
  RECMODIFIEDBY VARCHAR(50) NULL,
  RECMODIFIEDON DATETIME NULL,
  PRIMARY KEY (NOTIFYSERVERNAME, EXECUTORNAME)
);
