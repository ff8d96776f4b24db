-- A linha única de GPARAMS (parâmetros gerais): todo servidor a lê ao iniciar (locale, versão da base, CRC).
-- Sem CRC calculado (CONTROLE 0); o login recalcula o CRC pelo GParamsModule.
INSERT INTO GPARAMS (CONTROLE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
SELECT 0, 'SYSTEM', NOW(), 'SYSTEM', NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM GPARAMS);
