-- Área 42: integração com o Fluig (issue 17, grupo G15).
-- SOLRITRAFluigIntegrationServer (GetColleagueID, GetMatriculaByCodUsuario, GetCodUsuarioByMatricula) liga o usuário
-- do RM ao colaborador do Fluig pelas colunas USERID e USERIDFLUIGIDENTITY de GUSUARIO (criada em 13_login.sql).
-- Os parâmetros do Fluig (FLUIGSERVERURL, FLUIGIDEMPRESA, FLUIGUSUARIO, FLUIGSENHA) já estão em GPARAMS.
ALTER TABLE GUSUARIO ADD COLUMN IF NOT EXISTS USERID VARCHAR(100) NULL;
ALTER TABLE GUSUARIO ADD COLUMN IF NOT EXISTS USERIDFLUIGIDENTITY VARCHAR(100) NULL;
